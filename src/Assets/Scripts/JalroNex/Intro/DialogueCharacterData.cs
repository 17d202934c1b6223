/*
 * Asset that holds a dialogue character's main sprite, open and closed eye and mouth sprites, and
 * display name.
 */
using UnityEngine;

namespace JalroNex.Intro
{
    [CreateAssetMenu(fileName = "New DialogueCharacterData", menuName = "Game/DialogueCharacterData")]
    public class DialogueCharacterData : ScriptableObject
    {
        public Sprite EyeClose;
        public Sprite EyeOpen;
        public Sprite MouthClose;
        public Sprite MouthOpen;
        public Sprite MainSprite;
        public string Name;
    }
}
