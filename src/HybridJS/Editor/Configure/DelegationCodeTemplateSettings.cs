/*
 * Keeps one editor settings asset with four serialized values: a proxy namespace, a list of using
 * namespaces, and a bridge class namespace and name. GetInstance returns the cached copy if there
 * is one. Otherwise it loads the asset from the template resource folder, or creates the folder
 * and a blank asset when none is found, and caches the result.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace HybridJS.Editor.Configure
{
    public class DelegationCodeTemplateSettings : ScriptableObject
    {
        private static DelegationCodeTemplateSettings instance;

        /// <summary>
        /// The folder constant is joined directly to the file name, so it must end with a separator
        /// and lie under Assets, or AssetDatabase cannot place the asset.
        /// </summary>
        private static string FilePath
        {
            get
            {
                return HybridJSEditorConfigure.TEMPLATE_RESOURCE_FOLDER
                    + nameof(DelegationCodeTemplateSettings) + ".asset";
            }
        }

        [SerializeField]
        public string proxyNameSpace;

        [SerializeField]
        public List<string> usingNameSpaces;

        [SerializeField]
        public string bridgeClassNamesSpace;

        [SerializeField]
        public string bridgeClassName;


        public static DelegationCodeTemplateSettings GetInstance()
        {
            if (null != instance)
            {
                return instance;
            }

            DelegationCodeTemplateSettings _asset = (DelegationCodeTemplateSettings)AssetDatabase.LoadAssetAtPath(FilePath, (
                typeof(DelegationCodeTemplateSettings)));

            if (_asset == null)
            {
                if (!Directory.Exists(HybridJSEditorConfigure.TEMPLATE_RESOURCE_FOLDER))
                {
                    Directory.CreateDirectory(HybridJSEditorConfigure.TEMPLATE_RESOURCE_FOLDER);
                }
                _asset = CreateInstance<DelegationCodeTemplateSettings>();

                // CreateAsset needs the folder to exist, hence the Directory check above.
                // SaveAssets writes the asset to disk and Refresh updates the database.
                AssetDatabase.CreateAsset(_asset, FilePath);
                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh();
            }

            instance = _asset;

            return instance;
        }

    }
}
