/*
 * Loads each sprite group once, from a Resources subfolder under Mares/, before the class is first
 * used. The arrays are shared by every caller and are empty when a folder holds no sprites.
 */
using UnityEngine;

namespace JalroNex.Game.Units
{
    public static class MareSpritesDatabase
    {
        private const string MARE_SPRITES_FOLDER_PATH = "Mares/";

        public static readonly Sprite[] Bangs = Load("Bangs");
        public static readonly Sprite[] ManeBacks = Load("ManeBacks");
        public static readonly Sprite[] Tails = Load("Tails");
        public static readonly Sprite[] CutieMarks = Load("CutieMarks");

        private static Sprite[] Load(string folder) => UnityEngine.Resources.LoadAll<Sprite>(MARE_SPRITES_FOLDER_PATH + folder);
    }
}
