using UnityEngine;

namespace MultPlayer.Toast
{
    /// <summary>
    /// The room panel's prompts: ShowPrompt after joining a room (how co-streaming works), ShowPrompt2 while the
    /// co-streamers are arranged (how to edit them); HidePrompt hides both.
    /// </summary>
    public class MultPlayerToast : MonoBehaviour
    {
        public GameObject prompt;
        public GameObject prompt2;

        public void ShowPrompt()
        {
            gameObject.SetActive(true);
            prompt.SetActive(true);
            prompt2.SetActive(false);
        }

        public void ShowPrompt2()
        {
            gameObject.SetActive(true);
            prompt.SetActive(false);
            prompt2.SetActive(true);
        }

        public void HidePrompt()
        {
            prompt.SetActive(false);
            prompt2.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
