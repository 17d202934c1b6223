/*
 * Turns its Image on at Awake, so the overlay is visible from the first frame even if it was left
 * disabled in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalroNex.Menu
{
    [RequireComponent(typeof(Image))]
    public class BlackScreen : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Image>().enabled = true;
        }
    }
}
