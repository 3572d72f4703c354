/*
 * Sets the crypto keys for the anti-cheat obscured types and prefs, using a per-device key that is
 * generated once and kept in obscured prefs.
 */
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
public static class CryptoController {
    public static string PrefsCryptoKey {
        get {
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("CryptoKey");
        }
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("CryptoKey", value);
        }
    }

    /// <summary>
    /// The fixed key is applied first so that the stored per-device key can be read and written
    /// under it. Only then does the stored key become active. On first run a random int is
    /// generated and saved.
    /// </summary>
    public static void ApplyPrefsCryptoKey() {
        ObscuredPrefs.CryptoKey = "PREFS_CRYPTO_KEY";
        if(string.IsNullOrEmpty(PrefsCryptoKey)) {
            PrefsCryptoKey = SecureRandomInt().ToString();
            PlayerPrefs.Save();
        }
        ObscuredPrefs.CryptoKey = PrefsCryptoKey;
    }

    public static void GenerateCryptoKeys() {
        ObscuredDouble.SetNewCryptoKey(SecureRandomInt());
		ObscuredLong.SetNewCryptoKey(SecureRandomInt());
		ObscuredInt.SetNewCryptoKey(SecureRandomInt());
		ObscuredFloat.SetNewCryptoKey(SecureRandomInt());
		ObscuredString.SetNewCryptoKey(SecureRandomInt().ToString());
    }

    /// <summary>
    /// Turns four bytes from a cryptographic RNG into an int, so negative values can occur.
    /// </summary>
    private static int SecureRandomInt() {
        byte[] bytes = new byte[4];
        using(var rng = new RNGCryptoServiceProvider()) {
            rng.GetBytes(bytes);
        }
        return System.BitConverter.ToInt32(bytes, 0);
    }
}
