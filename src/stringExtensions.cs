/// <summary>
/// Counts how many characters of the string equal c, in one scan.
/// </summary>
public static class stringExtensions {
  public static int CountMatch(this string me, char c) {
    int len = me.Length;
    int matchCount = 0;
    for (int i = 0; i < len; i++) {
      if (me[i] == c) {
        matchCount++;
      }
    }
    return matchCount;
  }
}
