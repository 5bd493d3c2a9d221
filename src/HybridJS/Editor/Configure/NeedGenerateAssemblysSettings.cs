/*
 * Keeps an editor settings asset holding assembly file paths and namespace filters, created on
 * demand by a cached GetInstance. GetInstance loads the asset from the configure resource folder,
 * or creates the folder and a blank asset there. CurrentRefrencedAssemblyNamesSaveMethod fills
 * AssemblyFullFileNames with the compiled project assembly and the file location of each assembly
 * it references. It only assigns the field and does not mark the asset dirty or save it.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace HybridJS.Editor.Configure
{
    public class NeedGenerateAssemblysSettings : ScriptableObject
    {
        private static NeedGenerateAssemblysSettings instance;

        private static string FilePath
        {
            get
            {
                return HybridJSEditorConfigure.CONFIGURE_RESOURCE_FOLDER
                    + nameof(NeedGenerateAssemblysSettings) + ".asset";
            }
        }

        public static NeedGenerateAssemblysSettings GetInstance()
        {
            if (null != instance)
            {
                return instance;
            }

            NeedGenerateAssemblysSettings _asset = (NeedGenerateAssemblysSettings)AssetDatabase.LoadAssetAtPath(FilePath, (
                typeof(NeedGenerateAssemblysSettings)));

            if (_asset == null)
            {
                if (!Directory.Exists(HybridJSEditorConfigure.CONFIGURE_RESOURCE_FOLDER))
                {
                    Directory.CreateDirectory(HybridJSEditorConfigure.CONFIGURE_RESOURCE_FOLDER);
                }
                _asset = CreateInstance<NeedGenerateAssemblysSettings>();

                AssetDatabase.CreateAsset(_asset, FilePath);
                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh();
            }

            instance = _asset;

            return instance;
        }

        [SerializeField]
        public string[] AssemblyFullFileNames;

        [SerializeField]
        public string[] JSBridgeCallCSharpNameSpaceFilters;

        public void CurrentRefrencedAssemblyNamesSaveMethod()
        {
            List<string> _assemblyFullFileNames = new List<string>();

            // Application.dataPath is the Assets folder, so one level up is the project root where
            // Library sits. FileInfo.FullName turns the .. into an absolute path.
            FileInfo _codeFileInfo = new FileInfo(Application.dataPath + "/../" + "Library/ScriptAssemblies/Assembly-CSharp.dll");
            _assemblyFullFileNames.Add(_codeFileInfo.FullName);

            // An assembly loaded from a byte array has an empty Location, which is why the first
            // entry takes its path from FileInfo instead.
            Assembly _assembly = Assembly.Load(File.ReadAllBytes(_codeFileInfo.FullName));
            AssemblyName[] _refAssemblies = _assembly.GetReferencedAssemblies();
            Assembly _refassembly;
            foreach (AssemblyName _an in _refAssemblies)
            {
                // Each reference is resolved by full name. If one cannot be found, Assembly.Load
                // throws before the field is assigned, so AssemblyFullFileNames keeps its old
                // value.
                _refassembly = Assembly.Load(_an.FullName);
                string _refAssemblyFileName = _refassembly.Location;
                _assemblyFullFileNames.Add(_refAssemblyFileName);
            }

            //save it!
            this.AssemblyFullFileNames = _assemblyFullFileNames.ToArray();
        }
    }
}
