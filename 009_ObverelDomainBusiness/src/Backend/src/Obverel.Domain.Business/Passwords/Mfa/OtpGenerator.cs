/*
 * Creates MFA secrets and codes. Email one-time codes and backup codes come from one generator and
 * are hashed with the default hasher. Only the hashes are stored, and the plaintext is returned
 * once to the caller. MfaValidator later puts input into the same dashed form before verifying.
 * TOTP keys are random bytes saved as RFC Base32 text in secure storage, and the storage id is
 * returned. Each public method catches exceptions, logs them and returns an Error info instead of
 * throwing.
 */
using System.Text.RegularExpressions;
using Obverel.Domain.Business.Encryption;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.mfa;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;
using SecurityDriven.Inferno.Extensions;

namespace Obverel.Domain.Business.Passwords.Mfa;

public class OtpGenerator : IOtpGenerator
{
    private readonly IRng _rng;
    private readonly IPasswordHasherFactory _passwordHasherFactory;
    private readonly IUserOtpCodesRepository _userOtpCodesRepository;
    private readonly IUserTotpBackupCodeRepository _backupCodeRepository;
    private readonly ITotpValidator _totpValidator;
    private readonly ILogger<OtpGenerator> _logger;
    private readonly ISecureStorage _secureStorage;
    /// <summary>
    /// Minutes until an emailed code expires.
    /// </summary>
    private const int _otpExpiration = 30;

    public OtpGenerator(
        IRng rng, IPasswordHasherFactory passwordHasherFactory, 
        IUserOtpCodesRepository userOtpCodesRepository, ILogger<OtpGenerator> logger, 
        ISecureStorage secureStorage, IUserTotpBackupCodeRepository backupCodeRepository, ITotpValidator totpValidator)
    {
        _rng = rng;
        _passwordHasherFactory = passwordHasherFactory;
        _userOtpCodesRepository = userOtpCodesRepository;
        _logger = logger;
        _secureStorage = secureStorage;
        _backupCodeRepository = backupCodeRepository;
        _totpValidator = totpValidator;
    }
    
    public async Task<ServiceLayerResponse<NewOtpResponse>> GenerateOtp(int userNbr)
    {
        try
        {
            string otp = GenerateCode();
            // The repository receives the hash, salt, work factor and hasher id, plus the expiry
            // that ValidateEmail checks. The plaintext goes only to the caller.
            HashedPassword hashedOtp = _passwordHasherFactory.GetDefaultHasher().HashPassword(otp);
            var codeToSave = new UserOtpCode
            {
                ExpirationUtc = DateTimeOffset.UtcNow.AddMinutes(_otpExpiration),
                Hash = hashedOtp.Hash,
                HasherId = hashedOtp.HasherId,
                Salt = hashedOtp.Salt,
                UserNbr = userNbr,
                WorkFactor = hashedOtp.WorkFactor
            };
            await _userOtpCodesRepository.SaveOtpCode(codeToSave);
            return new ServiceLayerResponse<NewOtpResponse>().SetData(
                new NewOtpResponse
                {
                    Expiration = codeToSave.ExpirationUtc,
                    Otp = otp
                });
        }

        catch (Exception e)
        {
            LogAdapter.ErrorFormat(_logger, "A problem occurred generating OTP MFA code for userNbr: {userNbr}", e, userNbr);
            return new ServiceLayerResponse<NewOtpResponse>().AddInfo<Error>("A problem occurred generating MFA code");
        }
    }

    private string GenerateCode()
    {
        // Encodes ten random bytes as Base56, keeps the first twelve characters and groups them
        // with dashes, e.g. "AbCdEfGhJkMn" becomes "AbCd-EfGh-JkMn". Substring throws if the
        // encoding is shorter than twelve characters, and the callers' catch blocks turn that into
        // an error response.
        return Regex.Replace(_rng.NextBytes(10).ToBase56String(false).Substring(0, 12), "(.{4})(.{4})(.{4})",
            "$1-$2-$3");
    }

    public async Task<ServiceLayerResponse<NewTotpKeyResponse>> GenerateTotpKey()
    {
        try
        {
            // Twenty random bytes give a 160-bit key of 32 RFC Base32 characters. The same
            // encoding is decoded again whenever a code is validated.
            string key = _rng.NextBytes(20).ToBase32(Base32Config.Rfc);
            var id = await _secureStorage.SaveAsync(key);
            return new ServiceLayerResponse<NewTotpKeyResponse>().SetData(
                new NewTotpKeyResponse
                {
                    Key = key,
                    KeyId = id
                });
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "Error trying to generate and save a new TOTP key", ex);
            return new ServiceLayerResponse<NewTotpKeyResponse>().AddInfo<Error>(
                "Error trying to generate and save a new TOTP key");
        }
    }
    
    public async Task<ServiceLayerResponse<IEnumerable<string>>> GenerateBackupCodes(int userNbr)
    {
        try
        {
            var hasher = _passwordHasherFactory.GetDefaultHasher();
            // ToList fixes the random codes once. The hashing Select below is lazy, so without the
            // list each enumeration would generate new codes that no longer match the returned
            // plaintext.
            var codes = Enumerable.Range(0, 10).Select(_ => GenerateCode()).ToList();
            var hashedCodes = codes.Select(hasher.HashPassword)
                .Select(code => new UserBackupCode
                {
                    Hash = code.Hash,
                    HasherId = code.HasherId,
                    Salt = code.Salt,
                    WorkFactor = code.WorkFactor
                });
            // The UserBackupCode objects carry no user number, so it is passed here alongside
            // them.
            await _backupCodeRepository.ReplaceCodes(hashedCodes, userNbr);
            return new ServiceLayerResponse<IEnumerable<string>>().SetData(codes);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "Error trying to generate and save a new Backup Codes", ex);
            return new ServiceLayerResponse<IEnumerable<string>>().AddInfo<Error>(
                "Error trying to generate and save a new Backup Codes");
        }
    }
    
    /// <summary>
    /// Checks a code against a key found by storage id rather than by user settings. The code is
    /// parsed as given, with no separator stripping, so "123 456" gives false. Decryption or parse
    /// failure gives false data, while an exception gives an Error info.
    /// </summary>
    public async Task<ServiceLayerResponse<bool>> ValidateTotpCode(Guid keyId, string code)
    {
        try
        {
            var key = await _secureStorage.RetrieveAsStringAsync(keyId);
            if (key.WasDecryptionSuccessful &&
                int.TryParse(code, out int parsedCode))
            {
                return new ServiceLayerResponse<bool>().SetData(_totpValidator.ValidateTotpCode(key.Data.FromBase32(Base32Config.Rfc), parsedCode));
            }

            return new ServiceLayerResponse<bool>().SetData(false);
        }
        catch (Exception e)
        {
            LogAdapter.ErrorFormat(_logger, "A problem occurred totp code: {code} keyId: {keyId}", e, code, keyId);
            return new ServiceLayerResponse<bool>().AddInfo<Error>("A problem occurred validating MFA code");
        }
    }
}
