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

    public EditorTests()
    {
        Directory.CreateDirectory(TempFolder);
        Directory.SetCurrentDirectory(TempFolder);
        NewSession();
    }

    public override void Dispose()
    {
        Directory.SetCurrentDirectory(m_cwd);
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
        Assert.True(File.Exists(Template));
        Assert.Same(s, DelegationCodeTemplateSettings.GetInstance());
        s.proxyNameSpace = "Proxy";
        AssetDatabase.SaveAssets();
        NewSession();
        var loaded = DelegationCodeTemplateSettings.GetInstance();
        Assert.NotSame(s, loaded);
        Assert.Equal("Proxy", loaded.proxyNameSpace);

        var n = NeedGenerateAssemblysSettings.GetInstance();
        Assert.True(File.Exists("Assets/HybridJS/Editor/Resources/Configure/NeedGenerateAssemblysSettings.asset"));
        Assert.Same(n, NeedGenerateAssemblysSettings.GetInstance());
    }

    [Fact]
    public void J30_A_settings_file_of_another_type_is_replaced_by_a_fresh_asset()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Template));
        File.WriteAllText(Template, typeof(NeedGenerateAssemblysSettings).FullName + "\n{}");
        Assert.NotNull(DelegationCodeTemplateSettings.GetInstance());
        Assert.StartsWith(typeof(DelegationCodeTemplateSettings).FullName + "\n", File.ReadAllText(Template));
    }

    [Fact]
    public void J30_Assembly_names_list_the_game_assembly_then_its_references()
    {
        var n = NeedGenerateAssemblysSettings.GetInstance();
        n.CurrentRefrencedAssemblyNamesSaveMethod();
        var game = Path.GetFullPath(Path.Combine(Host.DataPath, "../Library/ScriptAssemblies/Assembly-CSharp.dll"));
        Assert.Equal(game, n.AssemblyFullFileNames[0]);
        Assert.Contains(typeof(GameObject).Assembly.Location, n.AssemblyFullFileNames);
        Assert.Equal(1 + typeof(GamePageManager).Assembly.GetReferencedAssemblies().Length, n.AssemblyFullFileNames.Length);
    }
}
