namespace PeldeLix.API
{
    /// <summary>
    /// Created by SDK.Init; the game calls none of its members.
    /// </summary>
    public class Friendship
    {
    }
}
