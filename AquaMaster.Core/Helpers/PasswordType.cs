namespace AquaMaster.Core.Helpers
{
    /// <summary>
    /// Which key a device's frames are decoded with: Normal uses the current master password,
    /// MasterPassword the master password stored with the device, UserPassword the hash of the
    /// device's own password.
    /// </summary>
    public enum PasswordType
    {
        Normal,
        MasterPassword,
        UserPassword
    }
}
