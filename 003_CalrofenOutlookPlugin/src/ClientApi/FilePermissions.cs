namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Permission names as strings, for comparison with the permissions text the server sends.
    /// </summary>
    public static class FilePermissions
    {
        // Specifies that no access rights (aside from administrative access) are granted.
        public static readonly string None = "none";

        // Specifies that only the name of a resource (aside from administrative access) is allowed to be accessed.
        public static readonly string RestrictedView = "restricted";

        // Specifies the right to view the contents of this directory (aside from administrative access).
        public static readonly string ViewDir = "viewDirectory";

        // Specifies the right to view the contents of this file (aside from administrative access).
        public static readonly string ViewOnly = "viewOnly";

        // Specifies the right to view its content.
        public static readonly string ViewContent = "viewContent";

        // Specifies the right to download a file or send it via email(aside from administrative access).
        public static readonly string Access = "access";

        // Specifies the right to upload a file to a shared ("upload only") folder(aside from administrative access).
        // The "maxFileUploadSize" defines the maximum size of files that may be uploaded.
        public static readonly string Update = "update";

        // Specifies the right to upload a file to this folder.
        public static readonly string Create = "create";

        // Specifies the right to delete files from a shared ("upload only") directory(aside from administrative access).
        // Files that were originally uploaded can't be overwritten.
        public static readonly string Delete = "delete";

        // Indicates if the user is allowed to delete the project when the 'deleteProject' flag
        // is set in the settings of a project directory.
        public static readonly string DeleteProject = "deleteProject";

        // Indicates if the current user is the owner of the resource.
        public static readonly string Owner = "owner";
    }
}
