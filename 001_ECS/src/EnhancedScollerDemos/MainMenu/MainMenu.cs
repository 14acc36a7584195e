using UnityEngine;
using UnityEngine.SceneManagement;

namespace EnhancedScollerDemos.MainMenu
{
    /// <summary>
    /// Basic main controller for the demo.
    /// </summary>
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Fires when a user presses a scene button
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        public void SceneButton_OnClick(string sceneName)
        {
            // The scene name must be listed in the build settings, or loading fails.
            SceneManager.LoadScene(sceneName);
        }
    }
}
