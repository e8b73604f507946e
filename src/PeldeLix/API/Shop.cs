/*
 * Start records the first instance it runs on as Instance.
 */
namespace PeldeLix.API
{
    public class Shop {

        public static Shop Instance { get; private set; }

        public int Head;

        void Start () {
            if (Instance == null) Instance = this;
        }
    }
}
