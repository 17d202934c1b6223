/*
 * Loads the next scene in build order when Escape is pressed; the flag makes sure only one load is
 * requested even if Escape is pressed again before the switch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalroNex.Intro
{
    public class EscToSkip : MonoBehaviour
    {
        private bool _pressed;
        
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !_pressed)
            {
                _pressed = true;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }
        }
    }
}
