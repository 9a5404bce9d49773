/*
 * Static helpers that write numbers as digit text, generate random strings, hash with SHA-512,
 * XOR-mask bytes and solve a hash puzzle. floatToString, intToString and randomString(int) all
 * fill the shared static buff and copy it into a new string. The integer writers store digits
 * lowest first, then call reverse over just the digit span. solveSHA512Puzzle uses
 * intToStringByteArr to append a counter to a fixed prefix, and AsyncPuzzleSolver carries its
 * inputs and result.
 */
using System;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class DataUtils {
  private const byte zero = 48;
  private const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
  /// <summary>
  /// Scratch buffer of 20 chars, room for a sign and all ten digits of an int; randomString(int)
  /// replaces it with a larger one when asked for more.
  /// </summary>
  public static char[] buff = new char[20];
  private static SHA512Managed sha512 = new SHA512Managed();
  private static readonly RNGCryptoServiceProvider saltRng = new RNGCryptoServiceProvider();

  /// <summary>
  /// Moves dataLeft bytes starting at count down to index 0 and zeros each source slot; with count
  /// 3 and dataLeft 2, arr[3] and arr[4] land in arr[0] and arr[1].
  /// </summary>
  public static void cutDataFromArrayStart(ref byte[] arr, int count, int dataLeft) {
    for (int i = 0; i < dataLeft; i++) {
      arr[i] = arr[count + i];
      arr[count + i] = 0;
    }
  }

  /// <summary>
  /// Reverses arr[offset..offset+len-1] in place by swapping from both ends inward; len 0 or 1
  /// leaves it unchanged.
  /// </summary>
  public static void reverse<T>(ref T[] arr, int offset, int len) {
    if (len <= 1)
      return;
    int begin = offset;
    int end = offset + len - 1;
    T swap = arr[offset];
    while (begin < end) {
      swap = arr[begin];
      arr[begin++] = arr[end];
      arr[end--] = swap;
    }
  }

  private static long IntPow(long x, long pow) {
    long ret = 1;
    while (pow > 0) {
      if ((pow & 1) == 1)
        ret *= x;
      x *= x;
      pow >>= 1;
    }
    return ret;
  }

  /// <summary>
  /// Writes the sign, the integer digits and exactly decimals fraction digits, truncating instead
  /// of rounding. For 3.14159 with 2 decimals, intPart is 3 and floatPart becomes 14.159, cast to
  /// 14, giving "3.14".
  /// </summary>
  public static string floatToString(float num, byte decimals) {
    int offset = 0;
    int pos = 0;
    if (num < 0f) {
      buff[pos++] = '-';
      offset = 1;
      num *= -1f;
    }
    int intPart = (int)num;
    float floatPart = num - intPart;
    for (int i = 0; i < decimals; i++) {
      floatPart *= 10f;
    }
    if (intPart == 0) {
      buff[pos++] = '0';
    }
    while (intPart > 0) {
      buff[pos++] = (char)((intPart % 10) + 48);
      intPart /= 10;
    }
    // Digits were written lowest first after any '-', so the reverse starts at offset to keep the
    // sign in front.
    DataUtils.reverse<char>(ref DataUtils.buff, offset, pos - offset);
    int decimalsCount = 0;
    if (decimals > 0) {
      buff[pos++] = '.';
      offset = pos;
      int floatInteger = (int)floatPart;
      while (floatInteger > 0) {
        buff[pos++] = (char)((floatInteger % 10) + 48);
        floatInteger /= 10;
        decimalsCount++;
      }
      // Pads with zeros that the reverse turns into leading zeros. For 1.0625 with 2 decimals,
      // floatPart is 6.25 and gives one digit "6". Padding makes "60", and reversing yields
      // "1.06".
      while (decimalsCount < decimals) {
        buff[pos++] = '0';
        decimalsCount++;
      }
      DataUtils.reverse<char>(ref DataUtils.buff, offset, decimalsCount);
    }
    return new string(buff, 0, pos);
  }

  public static string intToString(int num) {
    int offset = 0;
    int pos = 0;
    if (num < 0) {
      buff[pos++] = '-';
      offset = 1;
    }
    if (num == 0) {
      buff[pos++] = '0';
    }
    while (num != 0) {
      // Math.Abs on each remainder handles negatives digit by digit without negating num, which
      // would overflow for int.MinValue.
      buff[pos++] = (char)(Math.Abs(num % 10) + 48);
      num /= 10;
    }
    DataUtils.reverse<char>(ref DataUtils.buff, offset, pos - offset);
    return new string(buff, 0, pos);
  }

  /// <summary>
  /// Writes the decimal digits of a non-negative num from arr[offset] and returns how many were
  /// written; a negative num writes nothing and returns 0.
  /// </summary>
  public static int intToStringByteArr(int num, byte[] arr, int offset) {
    int charCount = 0;
    if (num == 0) {
      arr[offset + (charCount++)] = 48;
    }
    while (num > 0) {
      arr[offset + (charCount++)] = (byte)((num % 10) + 48);
      num /= 10;
    }
    DataUtils.reverse<byte>(ref arr, offset, charCount);
    return charCount;
  }

  /// <summary>
  /// Same digit writing as intToStringByteArr, into a char array.
  /// </summary>
  public static int intToStringCharArr(int num, char[] arr, int offset) {
    int charCount = 0;
    if (num == 0) {
      arr[offset + (charCount++)] = (char)48;
    }
    while (num > 0) {
      arr[offset + (charCount++)] = (char)((num % 10) + 48);
      num /= 10;
    }
    DataUtils.reverse<char>(ref arr, offset, charCount);
    return charCount;
  }

  public static string randomString(int len) {
    if (len > DataUtils.buff.Length) {
      buff = new char[len];
    }
    for (int i = 0; i < len; i++) {
      // Each char is drawn from the 62-character table with UnityEngine.Random.
      buff[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
    }
    return new string(buff, 0, len);
  }

  public static void randomString(ref char[] arr, int len) {
    for (int i = 0; i < len; i++) {
      arr[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
    }
  }

  /// <summary>
  /// Rejection sampling: with 62 chars, limit is (256/62)*62 = 248. Bytes 248 to 255 are drawn
  /// again, so byte % 62 picks every char equally often.
  /// </summary>
  private static void randomSaltChars(char[] arr, int len) {
    int limit = (256 / chars.Length) * chars.Length;
    byte[] one = new byte[1];
    int i = 0;
    while (i < len) {
      saltRng.GetBytes(one);
      if (one[0] < limit) {
        arr[i++] = chars[one[0] % chars.Length];
      }
    }
  }

  /// <summary>
  /// Returns a 16-char random salt through the out parameter, built in its own local buffer rather
  /// than the shared one. It then derives 64 bytes with Rfc2898DeriveBytes, using SHA-512 and
  /// 210000 iterations over the salt's UTF-8 bytes. The result is encoded as 88 Base64 characters.
  /// </summary>
  public static string base64HashedSalted(string pass, out string salt) {
    char[] buff = new char[16];
    randomSaltChars(buff, 16);
    salt = new string(buff, 0, 16);
    byte[] hash = new Rfc2898DeriveBytes(pass, Encoding.UTF8.GetBytes(salt), 210000, HashAlgorithmName.SHA512).GetBytes(64);
    string ret = System.Convert.ToBase64String(hash);
    return ret;
  }

  /// <summary>
  /// Single unsalted SHA-512 over the UTF-8 bytes, using the shared static hasher.
  /// </summary>
  public static string base64Hashed(string pass) {
    byte[] data = Encoding.UTF8.GetBytes(pass);
    byte[] hash = sha512.ComputeHash(data);
    string ret = System.Convert.ToBase64String(hash);
    return ret;
  }

  public static string base64Hashed(byte[] data) {
    byte[] hash = sha512.ComputeHash(data);
    string ret = System.Convert.ToBase64String(hash);
    return ret;
  }

  // returns number of iterations on success, 0 on failure
  // we need the challenge to be a string as the API we use only has string upvars
  // from there we need to get a byte array, if base64 encode it we have twice the time to solve it
  // but if we do the next steps with non base64 we will run into garbage being appended because for performance reasons we do not use strings but char buffers
  // so we need to build that buffer in here....

  public static int solveSHA512Puzzle(string challengeB64, string constString, string baseString, int max) {
    byte[] challenge = System.Convert.FromBase64String(challengeB64);
    SHA512Managed hasher = new SHA512Managed();
    string check = constString + baseString;
    byte[] checkStartBytes = System.Text.Encoding.ASCII.GetBytes(check);
    byte[] checkArray = new byte[check.Length + 20]; //need to create a new array since we need to append iter

    for (int i = 0; i < check.Length; i++) {
      checkArray[i] = checkStartBytes[i];
    }
    for (int i = 0; i < max; i++) {
      // Tries counters 1 to max. Each turn writes i+1 as ASCII digits right after the prefix and
      // hashes only the prefix plus those digits, so no stale bytes are hashed. With prefix "ab"
      // and i 9, the hashed input is "ab10".
      int charCount = intToStringByteArr(i + 1, checkArray, check.Length);
      hasher.TransformFinalBlock(checkArray, 0, check.Length + charCount);
      byte[] hash = hasher.Hash;
      if (arraysMatch(hash, challenge)) {
        return i + 1;
      }
    }
    //puzzle failed
    return 0;
  }

  /// <summary>
  /// Different lengths give false; otherwise bytes are compared in order and the first difference
  /// returns false.
  /// </summary>
  public static bool arraysMatch(byte[] arr1, byte[] arr2) {
    int len = arr1.Length;
    if (len != arr2.Length) {
      return false;
    }
    for (int i = 0; i < len; i++) {
      if (arr1[i] != arr2[i]) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// XORs each input byte with the key, wrapping the key index to 0 after its last byte. With a
  /// 3-byte key, input bytes 3, 4 and 5 reuse key bytes 0, 1 and 2. Applying it twice with the same
  /// key restores the input.
  /// </summary>
  public static byte[] encrypt_XOR(byte[] input, byte[] key) {
    int len = input.Length;
    byte[] ret = new byte[input.Length];
    int i = 0;
    int keyLen = key.Length;
    for (int n = 0; n < len; n++) {
      ret[n] = (byte)(input[n] ^ key[i]);
      ++i;
      if (i >= keyLen) {
        i = 0;
      }
    }
    return ret;
  }

  /// <summary>
  /// Same cycling XOR, written back into inout instead of a new array.
  /// </summary>
  public static void encrypt_XOR_noAlloc(ref byte[] inout, byte[] key) {
    int len = inout.Length;
    int i = 0;
    int keyLen = key.Length;
    for (int n = 0; n < len; n++) {
      inout[n] = (byte)(inout[n] ^ key[i]);
      ++i;
      if (i >= keyLen) {
        i = 0;
      }
    }
  }

  public class AsyncPuzzleSolver : ThreadedJob {
    private string constString;
    private string baseString;
    private string chalStringB64;
    private int max;
    /// <summary>
    /// Receives the counter that matched the challenge, or 0 when none up to max matched.
    /// </summary>
    public int iters;

    public AsyncPuzzleSolver(string constString, string baseString, string challengeStringB64, int max) {
      this.constString = constString;
      this.baseString = baseString;
      this.chalStringB64 = challengeStringB64;
      this.max = max;
    }
    protected override void ThreadFunction() {
      int ret = solveSHA512Puzzle(chalStringB64, constString, baseString, max);
      this.iters = ret;
    }
  }
}
