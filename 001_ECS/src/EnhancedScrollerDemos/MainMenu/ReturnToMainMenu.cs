using UnityEngine;
using UnityEngine.SceneManagement;

namespace EnhancedScrollerDemos.MainMenu
{
    /// <summary>
    /// This is a simple class that allows the user
    /// to return to the main menu
    /// </summary>
    public class ReturnToMainMenu : MonoBehaviour
    {
        public void ReturnToMainMenuButton_OnClick()
        {
            // The scene named "MainMenu" must be listed in the build settings.
            SceneManager.LoadScene("MainMenu");
        }
    }
}
