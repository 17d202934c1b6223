/*
 * Fills its text component with "v" followed by the application version string.
 */
using TMPro;
using UnityEngine;

namespace JalroNex.Menu
{
    [RequireComponent(typeof(TMP_Text))]
    public class VersionText : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<TMP_Text>().text = "v" + Application.version;
        }
    }
}
