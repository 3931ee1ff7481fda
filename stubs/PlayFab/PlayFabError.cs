// Stand-in for the PlayFab SDK's error types and settings: the error a call answers with, its
// code, and the title id the game sets.
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// Members without a set value number from 0 here, so casting most of them to int gives other
    /// numbers than the PlayFab SDK's error codes.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success,
        Unknown,
        InvalidParams,
        InvalidTitleId,
        AccountNotFound,
        AccountBanned,
        InvalidUsernameOrPassword,
        InvalidEmailOrPassword,
        InvalidEmailAddress,
        InvalidUsername,
        InvalidPassword,
        EmailAddressNotAvailable,
        UsernameNotAvailable,
        NameNotAvailable,
        ProfaneDisplayName,
        AccountAlreadyLinked,
        LinkedAccountAlreadyClaimed,
        UsersAlreadyFriends,
        InsufficientFunds,
        ItemNotFound,
        WrongPrice,
        WrongVirtualCurrency,
        NoRemainingUses,
        SharedGroupIdInUse,
        InvalidReceipt,
        ReceiptAlreadyUsed,
        ReceiptDoesNotContainInAppItems,
        ReceiptContainsMultipleInAppItems,
        InvalidBundleID,
        InvalidVirtualCurrency,
        InvalidCurrencyCode,
        NoMatchingCatalogItemForReceipt,
        DownstreamServiceUnavailable,
        UnableToConnectToDatabase,
        InternalServerError,
        NoPartyInSession,
        PartyNotFound,
        // The two numbers the game's comments name.
        NotAuthenticated = 1074,
        ServiceUnavailable = 1123
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public string GenerateErrorReport()
        {
            // Unlike the SDK's report, this one leaves out ErrorDetails.
            return Error + " (" + (int)Error + "): " + ErrorMessage;
        }

        public override string ToString()
        {
            return GenerateErrorReport();
        }
    }

    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
