/*
 * Gives each spawned character a random look when it starts. It picks one sprite per hair and mark
 * slot from the shared MareSpritesDatabase arrays, then tints body, hair and mark with three hues
 * spaced about a third of the colour wheel apart. The tool gets a separate saturated random
 * colour.
 */
using UnityEngine;

namespace JalroNex.Game.Units
{
    public class MareRandomizator : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _bang;
        [SerializeField] private SpriteRenderer _maneBack;
        [SerializeField] private SpriteRenderer _tail;
        [SerializeField] private SpriteRenderer _cutieMark;
        [SerializeField] private Tool _tool;
        /// <summary>
        /// Every renderer in this array receives the body colour.
        /// </summary>
        [SerializeField] private SpriteRenderer[] _colorableBodyParts;

        private void Start()
        {
            SetHair();
            Colorize();
        }

        private void SetHair()
        {
            // Each array must contain at least one sprite, because the index drawn here is used
            // without any check.
            var bangIndex = Random.Range(0, MareSpritesDatabase.Bangs.Length);
            var maneBackIndex = Random.Range(0, MareSpritesDatabase.ManeBacks.Length);
            var tailIndex = Random.Range(0, MareSpritesDatabase.Tails.Length);
            var cutieMarkIndex = Random.Range(0, MareSpritesDatabase.CutieMarks.Length);

            _bang.sprite = MareSpritesDatabase.Bangs[bangIndex];
            _maneBack.sprite = MareSpritesDatabase.ManeBacks[maneBackIndex];
            _tail.sprite = MareSpritesDatabase.Tails[tailIndex];
            _cutieMark.sprite = MareSpritesDatabase.CutieMarks[cutieMarkIndex];
        }

        private void Colorize()
        {
            var colors = GetColors();
            // Index 0 is the body colour, index 1 the hair colour and index 2 the cutie mark
            // colour, as GetColors builds them.
            var cutieMarkColor = colors[2];
            var hairColor = colors[1];
            var bodyColor = colors[0];
            // Any hue at full saturation with a value of 0.5 to 1, so the tool stands out against
            // the pale body colours.
            var toolColor = Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);

            _cutieMark.color = cutieMarkColor;
            _bang.color = hairColor;
            _maneBack.color = hairColor;
            _tail.color = hairColor;

            foreach (var sprite in _colorableBodyParts)
            {
                sprite.color = bodyColor;
            }

            _tool.SetColor(toolColor);
        }

        public Color[] GetColors()
        {
            var colors = new Color[3];
            // All three colours share one saturation and one brightness and differ only in hue.
            var baseHue = Random.value;

            var saturation = Random.Range(0.2f, 0.4f);
            var brightness = Random.Range(0.7f, 1.0f);
            
            for (var i = 0; i < 3; i++)
            {
                // Each hue is offset by 0.333, wrapping past 1. Example: a base hue of 0.8 gives
                // hues 0.8, 0.133 and 0.466.
                var hue = (baseHue + i * 0.333f) % 1f;
                colors[i] = Color.HSVToRGB(hue, saturation, brightness);
            }

            return colors;
        }
    }
}
