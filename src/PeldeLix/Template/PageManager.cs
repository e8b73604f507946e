using UnityEngine;

namespace PeldeLix.Template
{
    public enum PAGE_STATUS
    {
        MENU,
        GAME,
        END_GAME
    }

    /// <summary>
    /// Shows one page at a time, the menu first, and hands itself to the menu and game controllers
    /// so they can check Status and move on.
    /// </summary>
    public class PageManager : MonoBehaviour
    {
        [SerializeField]
        private MenuController menu;

        [SerializeField]
        private GameController game;

        [SerializeField]
        private GameObject endGame;

        public PAGE_STATUS Status { get; private set; }

        private void Start()
        {
            menu.Init(this);
            game.Init(this);
            Display(PAGE_STATUS.MENU);
        }

        public void DisplayGame()
        {
            Display(PAGE_STATUS.GAME);
        }

        public void DisplayEndGame()
        {
            Display(PAGE_STATUS.END_GAME);
        }

        /// <summary>
        /// Every page is hidden before the new one is shown, so its controller's OnEnable runs
        /// with the new Status.
        /// </summary>
        private void Display(PAGE_STATUS status)
        {
            Status = status;
            menu.gameObject.SetActive(false);
            game.gameObject.SetActive(false);
            endGame.SetActive(false);
            if (status == PAGE_STATUS.MENU)
                menu.gameObject.SetActive(true);
            else if (status == PAGE_STATUS.GAME)
                game.gameObject.SetActive(true);
            else
                endGame.SetActive(true);
        }
    }
}
