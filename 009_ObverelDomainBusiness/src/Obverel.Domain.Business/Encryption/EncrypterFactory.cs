/*
 * Maps a stored encrypter id to a new IEncrypter: 0 gives ObverelEncoder, 1 (the default) gives
 * AesEncrypter, and any other id throws NotImplementedException.
 */
using System;

namespace Obverel.Domain.Business.Encryption
{
    public static class EncrypterFactory
    {
        public const int DefaultEncypterId = _aesEncrypterId;
        private const int _aesEncrypterId = 1;
        private const int _obverelEncoderId = 0;

        public static IEncrypter GetEncrypterForMethod(int version = DefaultEncypterId)
        {
            switch (version)
            {
                case _obverelEncoderId:
                    return new ObverelEncoder();
                case _aesEncrypterId:
                    return new AesEncrypter();
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
