/*
 * Reads encryption keys from the "SecureStorageKeys" configuration section, with one base64 value
 * per encrypter named "KeyForEncrypter-{id}". The parameterless overload reads the key for
 * encrypter 1.
 */
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Configuration;
using System;

namespace Obverel.Domain.Business.SecureStorage;
public class SecureKeyStorage(IConfiguration _configuration) : ISecureKeyStorage
{
    private IConfiguration _configuration = _configuration;
    private const string _sectionName = "SecureStorageKeys";

    private static string GetElementName(int encrypterId)
    {
        return $"KeyForEncrypter-{encrypterId}";
    }

    public byte[] RetrieveKey()
    {
        return RetrieveKey(1);
    }

    public byte[] RetrieveKey(int encrypterId)
    {
        var elementName = GetElementName(encrypterId);
        var secureKeyStorage = _configuration.GetSection($"{_sectionName}:{elementName}");

        // Encrypter 1 reads "SecureStorageKeys:KeyForEncrypter-1". A missing entry leaves Value
        // null, and Convert.FromBase64String then throws.
        return Convert.FromBase64String(secureKeyStorage.Value);
    }
}
