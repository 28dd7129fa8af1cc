namespace AquaMaster.Core.Encryption
{
    /// <summary>
    /// Turns an object into the encrypted bytes of a data file and back.
    /// </summary>
    public interface IFileContentEncryptor
    {
        byte[] Encrypt<T>(T content);

        T Decrypt<T>(byte[] data);
    }
}
