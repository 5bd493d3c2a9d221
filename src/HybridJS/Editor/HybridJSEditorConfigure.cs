namespace HybridJS.Editor
{
    /// <summary>
    /// Project-relative folders of the HybridJS editor settings assets.
    /// </summary>
    public static class HybridJSEditorConfigure
    {
        public const string TEMPLATE_RESOURCE_FOLDER = "Assets/HybridJS/Editor/Resources/Template/";
        public const string CONFIGURE_RESOURCE_FOLDER = "Assets/HybridJS/Editor/Resources/Configure/";
    }
}
