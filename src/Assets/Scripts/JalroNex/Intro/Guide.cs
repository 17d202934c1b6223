/*
 * Shows an optional image for chosen dialogue steps. It listens to the DialogueController on the
 * same object and compares each new part index with the configured GuideParts. A matching part
 * with a sprite shows that sprite, and a matching part without one hides the image. Indices with
 * no matching entry leave the image as it was.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JalroNex.Intro
{
    [RequireComponent(typeof(DialogueController))]
    public class Guide : MonoBehaviour
    {
        [SerializeField] private GuidePart[] _guideParts;
        [SerializeField] private Image _image;
            
        private DialogueController _dialogueController;

        private void Start()
        {
            _dialogueController = GetComponent<DialogueController>();
            // The subscription is made in Start, so part changes raised before it are not seen.
            _dialogueController.DialoguePartChanged += OnDialoguePartChanged;
            _image.gameObject.SetActive(false);
        }

        private void OnDialoguePartChanged(int index)
        {
            foreach (var part in _guideParts)
            {
                if (part.Index != index) continue;
                if (part.Sprite == null)
                {
                    _image.gameObject.SetActive(false);
                    // Returns at once, so a sprite-less entry hides the image even if a later
                    // entry shares the same index.
                    return;
                }
                    
                _image.gameObject.SetActive(true);
                _image.sprite = part.Sprite;
            }
        }
            
        /// <summary>
        /// Links a dialogue part index to the sprite shown for it; a null Sprite means the image is
        /// hidden for that part.
        /// </summary>
        [Serializable]
        private class GuidePart
        {
            public Sprite Sprite;
            public int Index;
        }
    }
}
