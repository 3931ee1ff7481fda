// Stand-in for the iOS keychain plug-in (global KeyChainBinding): one account/data entry kept in
// memory for the life of the process.
public static class KeyChainBinding
{
    static string storedAccount, storedData;

    public static void SetKeyChainData(string account, string data)
    {
        storedAccount = account;
        storedData = data;
    }

    public static void GetKeyChainData(out string account, out string data)
    {
        account = storedAccount;
        data = storedData;
    }

    // Test hook: an empty keychain.
    public static void TestReset()
    {
        storedAccount = storedData = null;
    }
}
