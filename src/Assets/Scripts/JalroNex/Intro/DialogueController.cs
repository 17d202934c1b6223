/*
 * Plays the intro dialogue. Each part shows its speaker and types its text one letter per
 * _letterTime while the mouth flaps, and the eyes blink at random intervals throughout. Update
 * starts part 0 on the first frame. After that, each left click finishes the typing, moves to the
 * next part, or after the last part loads the next build index. DialoguePartChanged reports each
 * part's index as it starts.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace JalroNex.Intro
{
    public class DialogueController : MonoBehaviour
    {
        [SerializeField] private DialoguePart[] _parts;
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Image _mainImage;
        [SerializeField] private Image _eyeImage;
        [SerializeField] private Image _mouthImage;
        [SerializeField] private float _letterTime = 0.04f;
        [SerializeField] private float _blinkTime = 0.15f;
        [SerializeField] private float _minBlinkInterval = 2f;
        [SerializeField] private float _maxBlinkInterval = 5f;

        /// <summary>
        /// Stays -1 until the first Update; while it is -1, Character cannot be read, which is why
        /// BlinkProcess waits.
        /// </summary>
        private int _index = -1;
        private Coroutine _typingCoroutine;
        private bool _isTyping;

        public event Action<int> DialoguePartChanged;

        private DialogueCharacterData Character => _parts[_index].Character;

        private void Start()
        {
            StartCoroutine(BlinkProcess());
        }

        private void Update()
        {
            // The first Update shows part 0 and ignores clicks in that frame; an empty _parts
            // makes it throw.
            if (_index < 0)
                ShowPart(0);
            else if (Input.GetMouseButtonDown(0))
            {
                // A click while typing only completes the line; the next click advances.
                if (_isTyping)
                    FinishTyping();
                else if (_index + 1 < _parts.Length)
                    ShowPart(_index + 1);
                else
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }
        }

        private void ShowPart(int index)
        {
            _index = index;
            _nameText.text = Character.Name;
            _mainImage.sprite = Character.MainSprite;
            _eyeImage.sprite = Character.EyeOpen;
            // Kept so FinishTyping can stop the coroutine from a click.
            _typingCoroutine = StartCoroutine(TypingProcess(_parts[index].Text));
            DialoguePartChanged?.Invoke(index);
        }

        private IEnumerator TypingProcess(string text)
        {
            _isTyping = true;
            var letterTime = new WaitForSeconds(_letterTime);
            for (var i = 1; i <= text.Length; i++)
            {
                _text.text = text.Substring(0, i);
                // The mouth is open on odd lengths: "Hi!" shows H open, Hi closed, Hi! open. Empty
                // text skips the loop and finishes at once.
                _mouthImage.sprite = i % 2 == 1 ? Character.MouthOpen : Character.MouthClose;
                yield return letterTime;
            }

            FinishTyping();
        }

        private void FinishTyping()
        {
            // Stopping first keeps a running coroutine from writing a shorter prefix over the full
            // text.
            StopCoroutine(_typingCoroutine);
            _isTyping = false;
            _text.text = _parts[_index].Text;
            _mouthImage.sprite = Character.MouthClose;
        }

        private IEnumerator BlinkProcess()
        {
            while (true)
            {
                // A random pause between _minBlinkInterval and _maxBlinkInterval seconds before
                // each blink.
                yield return new WaitForSeconds(Random.Range(_minBlinkInterval, _maxBlinkInterval));
                if (_index < 0) continue;
                _eyeImage.sprite = Character.EyeClose;
                yield return new WaitForSeconds(_blinkTime);
                _eyeImage.sprite = Character.EyeOpen;
            }
        }

        /// <summary>
        /// Private and nested, so Scenes finds it through a NonPublic lookup and fills Character,
        /// then Text.
        /// </summary>
        [Serializable]
        private class DialoguePart
        {
            public DialogueCharacterData Character;
            public string Text;
        }
    }
}
