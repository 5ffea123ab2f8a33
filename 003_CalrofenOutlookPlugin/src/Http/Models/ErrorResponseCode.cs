namespace Calrofen.OutlookPlugin.Http.Models
{
    /// <summary>
    /// Member names keep the storage service's own spelling, lowercase first letter included. Each
    /// has a matching CalrofenClientApi_Error_* text in LocalizedStrings, listed in the same order.
    /// </summary>
    public enum ErrorResponseCode
    {
        computerNotFound,
        folderNotFound,
        notFolder,
        notFile,
        fileIsCurrentlyNotAvailable,
        incorrectMimeType,
        unsupportedFormat,
        unavailableFormat,
        publicShareNotEnabledForUser,
        fileNotFound,
        publicShareAlreadyEnabled,
        cannotModifyPublicShare,
        publicShareNotEnabled,
        permissionDenied,
        folderAlreadyExists,
        operationFailed,
        cannotUploadToFolder,
        fileIsLocked,
        missingParameter,
        userUnknown,
        userStorageExceeded,
        internalServerError
    }
}
