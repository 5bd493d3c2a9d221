/*
 * Checks that the HybridJS settings singletons create, cache and reload their asset files, and
 * that they list the game's assemblies. Each test runs with the working directory and
 * Host.DataPath pointed at its own temp folder. NewSession clears the cached instances and Host's
 * state to stand for an editor restart. Dispose puts the directory and path back.
 */
using System.IO;
using System.Reflection;
using HybridJS.Editor.Configure;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>J30: the HybridJS settings assets, in a project folder of the test's own.</summary>
public class EditorTests : GameTest
{
    const string Template = "Assets/HybridJS/Editor/Resources/Template/DelegationCodeTemplateSettings.asset";
    readonly string m_cwd = Directory.GetCurrentDirectory();
    /// <summary>
    /// Both are saved at construction so that Dispose can restore them.
    /// </summary>
    readonly string m_dataPath = Host.DataPath;

    /// <summary>The project's Assets folder is src/ beside the current directory, as in the checkout.</summary>
    public EditorTests()
    {
        Directory.CreateDirectory(TempFolder);
        Directory.SetCurrentDirectory(TempFolder);
        Host.DataPath = Path.Combine(TempFolder, "src");
        NewSession();
    }

    /// <summary>
    /// Maps an "Assets/..." path onto the folder Host.DataPath names.
    /// </summary>
    static string InData(string assetPath) => Path.Combine(Host.DataPath, assetPath.Substring("Assets/".Length));

    public override void Dispose()
    {
        Directory.SetCurrentDirectory(m_cwd);
        Host.DataPath = m_dataPath;
        NewSession();
        base.Dispose();
    }

    /// <summary>As after an editor restart: no cached settings, no loaded assets.</summary>
    static void NewSession()
    {
        foreach (var t in new[] { typeof(DelegationCodeTemplateSettings), typeof(NeedGenerateAssemblysSettings) })
            t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Reset();
    }

    [Fact]
    public void J30_Settings_are_created_cached_and_loaded_back_in_a_new_session()
    {
        var s = DelegationCodeTemplateSettings.GetInstance();
        Assert.True(File.Exists(InData(Template)));
        Assert.Same(s, DelegationCodeTemplateSettings.GetInstance());
        s.proxyNameSpace = "Proxy";
        // The change must be saved before the new session, or the reloaded instance would not have
        // it.
        AssetDatabase.SaveAssets();
        NewSession();
        var loaded = DelegationCodeTemplateSettings.GetInstance();
        Assert.NotSame(s, loaded);
        Assert.Equal("Proxy", loaded.proxyNameSpace);

        var n = NeedGenerateAssemblysSettings.GetInstance();
        Assert.True(File.Exists(InData("Assets/HybridJS/Editor/Resources/Configure/NeedGenerateAssemblysSettings.asset")));
        Assert.Same(n, NeedGenerateAssemblysSettings.GetInstance());
    }

    [Fact]
    public void J30_A_settings_file_of_another_type_is_replaced_by_a_fresh_asset()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(InData(Template)));
        // The first line names the other settings type; GetInstance rewrites the file so that it
        // starts with its own type name.
        File.WriteAllText(InData(Template), typeof(NeedGenerateAssemblysSettings).FullName + "\n{}");
        Assert.NotNull(DelegationCodeTemplateSettings.GetInstance());
        Assert.StartsWith(typeof(DelegationCodeTemplateSettings).FullName + "\n", File.ReadAllText(InData(Template)));
    }

    [Fact]
    public void J30_Assembly_names_list_the_game_assembly_then_its_references()
    {
        var n = NeedGenerateAssemblysSettings.GetInstance();
        // The real data path is used here so that the Library/ScriptAssemblies path resolves
        // beside the project.
        Host.DataPath = m_dataPath;
        n.CurrentRefrencedAssemblyNamesSaveMethod();
        var game = Path.GetFullPath(Path.Combine(Host.DataPath, "../Library/ScriptAssemblies/Assembly-CSharp.dll"));
        Assert.Equal(game, n.AssemblyFullFileNames[0]);
        Assert.Contains(typeof(GameObject).Assembly.Location, n.AssemblyFullFileNames);
        // One entry for Assembly-CSharp, then one for each assembly the game assembly references.
        Assert.Equal(1 + typeof(GamePageManager).Assembly.GetReferencedAssemblies().Length, n.AssemblyFullFileNames.Length);
    }
}
