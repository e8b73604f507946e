namespace PeldeLix.Tools.Facebook {
    using global::Facebook.Unity;

    public static class FbWraper {
        public static void Init () {
            // FacebookAnalytics stays not ready, holding back every event, until FB.Init is done.
            if (!FB.IsInitialized) {
                FB.Init ();
            }
        }
    }
}
