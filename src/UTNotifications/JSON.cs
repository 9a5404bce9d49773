/*
 * Static entry point that hands JSON text straight to JSONNode.Parse.
 */
namespace UTNotifications
{
  public static class JSON
  {
    public static JSONNode Parse(string aJSON)
    {
      return JSONNode.Parse(aJSON);
    }
  }
}
