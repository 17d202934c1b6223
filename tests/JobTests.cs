/*
 * End-to-end tests that start a scene by build index and drive it through text commands given to
 * Host, then check the game state through static managers and the object hierarchy. Play holds the
 * shared helpers: screen points for buttons and world points, a time-stepping wait that asserts
 * its condition, and lookups for mares, resources, enemies and named objects. GameJobs covers
 * scene 2, MenuJobs scene 0 and IntroJobs scene 1. xUnit builds a new test class instance for
 * every test, so each constructor restarts its scene, and parallel runs are off because the tests
 * share static game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalroNex.Example;
using JalroNex.Game.Building;
using JalroNex.Game.Enemies;
using JalroNex.Game.Mouse;
using JalroNex.Game.Resources;
using JalroNex.Game.UI;
using JalroNex.Game.Units;
using JalroNex.Game.World;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalroNex.Tests
{
    /// <summary>Drives a scene from the start with the commands a player types.</summary>
    public abstract class Play
    {
        /// <summary>
        /// Pixel positions as "x y" strings for the click command; they hold only while the UI sits
        /// at these screen points.
        /// </summary>
        protected const string WallButton = "590 60", StoneWallButton = "680 60", BreakButton = "770 60", PauseButton = "1550 850";

        protected static void Start(int scene) => Host.Start(scene);

        protected static void Run(params string[] commands)
        {
            foreach (var command in commands) Host.Run(command);
        }

        /// <summary>The screen pixel of a world point while the camera is where it starts.</summary>
        protected static string At(Vector2 world) => $"{800 + 50 * world.x} {450 + 50 * world.y}";

        /// <summary>
        /// Steps time in waits of one Host frame until the condition holds or the limit runs out,
        /// then asserts, so a timeout fails the test. Example: a 1-second limit with a 0.25 frame
        /// time runs at most four waits (t = 0, 0.25, 0.5, 0.75) before the final check.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition, float seconds)
        {
            for (var t = 0f; t < seconds && !condition(); t += Host.FrameTime) Run("wait " + Host.FrameTime);
            Assert.True(condition());
        }

        /// <summary>
        /// Each read builds a new list from UnitManager, so a list kept in a variable does not see
        /// later changes, and indexes follow the manager's current order.
        /// </summary>
        protected static List<Unit> Mares => UnitManager.GetUnits().ToList();
        /// <summary>
        /// Reads the count keyed by the resource named "wood"; First throws if there is no such
        /// resource.
        /// </summary>
        protected static int Wood => ResourceManager.Instance.Resources.First(r => r.Key.Name == "wood").Value;
        protected static int Stone => ResourceManager.Instance.Resources.First(r => r.Key.Name == "stone").Value;
        /// <summary>
        /// Searches root objects only; the Unity object-to-bool check in Where drops roots that
        /// have no Enemy component.
        /// </summary>
        protected static List<Enemy> Enemies => Engine.Roots.Select(o => o.GetComponent<Enemy>()).Where(e => e).ToList();
        /// <summary>
        /// A zero-direction raycast hits only colliders that overlap the tree's scene point; with
        /// none there, collider is null and GetComponent throws.
        /// </summary>
        protected static ResourceBase Tree => Physics2D.Raycast(Scenes.Tree, Vector2.zero).collider.GetComponent<ResourceBase>();

        /// <summary>
        /// Depth-first search: each candidate is returned on a name match, or else the first match
        /// among its descendants. Roots come from Engine when no parent is given. Select is lazy,
        /// so the search stops at the first hit, and the result is null when nothing matches.
        /// </summary>
        protected static GameObject Find(string name, GameObject under = null) =>
            (under == null ? Engine.Roots : Children(under)).Select(o => o.name == name ? o : Find(name, o)).FirstOrDefault(o => o != null);

        private static IEnumerable<GameObject> Children(GameObject parent) =>
            Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject);

        /// <summary>
        /// The search is limited to the mare's own hierarchy, so parts with the same name on other
        /// mares are never picked.
        /// </summary>
        protected static SpriteRenderer Part(Unit mare, string name) => Find(name, mare.gameObject).GetComponent<SpriteRenderer>();
        /// <summary>
        /// Gives null when the Image has no sprite, but throws when no object has that name.
        /// </summary>
        protected static string SpriteOf(string name) => Find(name).GetComponent<Image>().sprite?.name;

        /// <summary>Places wooden walls on the cells under these world points, and leaves build mode.</summary>
        protected static void BuildWalls(params Vector2[] points)
        {
            Run("click " + WallButton);
            foreach (var point in points) Run("click " + At(point));
            // A second click on the same button toggles build mode off, as the Build test checks.
            Run("click " + WallButton);
        }

        /// <summary>
        /// Allows up to 61 seconds of game time for night to begin.
        /// </summary>
        protected static void WaitForNight() => WaitUntil(() => DayNightCycle.WorldTime == WorldTime.Night, 61f);
    }

    public class GameJobs : Play
    {
        public GameJobs() => Start(2);

        [Fact]
        public void Camera_PansWithARightOrMiddleDragAndZoomsWithTheWheel()
        {
            var camera = Camera.main;
            // At 50 pixels per unit, moving the pointer 200 px left and 100 px down while holding
            // the right button moves the camera 4 units right and 2 up, so the view follows the
            // pointer.
            Run("mouse 800 450", "press 1", "mouse 600 350", "release 1");
            Assert.Equal("(4.00, 2.00)", camera.transform.position.ToString());
            // A middle-button drag pans too; dragging back by the same pixels returns the camera
            // to the origin.
            Run("press 2", "mouse 800 450", "release 2");
            Assert.Equal("(0.00, 0.00)", camera.transform.position.ToString());
            // From the starting size of 9 (seen in GameRules), three wheel steps of 1 zoom in to
            // 6.
            Run("scroll 3");
            Assert.Equal(6f, camera.orthographicSize);
        }

        [Fact]
        public void Select_AClickSelectsOneMareAndADragEveryMareInTheBox()
        {
            Run("click " + At(Scenes.Mares[0]));
            // A plain click replaces the selection with the one mare under the pointer.
            Assert.Equal(new[] { true, false, false }, Mares.Select(m => m.Selected));
            Assert.True(Part(Mares[0], "Selection").enabled);
            // The box from (600, 300) to (950, 550) is expected to contain all three starting
            // mares.
            Run("mouse 600 300", "press 0", "mouse 950 550", "release 0");
            Assert.All(Mares, m => Assert.True(m.Selected));
            Run("click " + At(Scenes.Mares[1]));
            Assert.Equal(new[] { false, true, false }, Mares.Select(m => m.Selected));
        }

        [Fact]
        public void Move_SendsTheSelectedMaresToPointsThreeToARow()
        {
            // Three selected mares ordered to (0, -4) end 2 units apart along x, starting at that
            // point.
            Run("mouse 600 300", "press 0", "mouse 950 550", "release 0", "click " + At(new Vector2(0f, -4f)), "wait 3");
            Assert.Equal(new[] { "(0.00, -4.00)", "(2.00, -4.00)", "(4.00, -4.00)" }, Mares.Select(m => m.transform.position.ToString()));
        }

        [Fact]
        public void Mine_MaresHitTheTreeUntilItIsMinedAndItGrowsBackAfterItsRefillTime()
        {
            Run("click " + At(Scenes.Mares[0]), "click " + At(Scenes.Tree), "wait 2");
            Assert.True(Mares[0].IsBusy);
            Assert.Equal("axe", Part(Mares[0], "Tool").sprite.name);
            Assert.True(Part(Mares[0], "Tool").enabled);
            // Mining is expected to finish within 8 seconds and to yield 100 wood.
            WaitUntil(() => !Tree.IsAlive, 8f);
            Assert.Equal(100, Wood);
            Assert.Equal("mined tree", Tree.GetComponent<SpriteRenderer>().sprite.name);
            // Ten particle plays mean ten hits before the tree was mined.
            Assert.Equal(10, Find("Hit Particles", Tree.gameObject).GetComponent<ParticleSystem>().playCount);
            Assert.Equal("tree break", Find("Audio Manager").GetComponent<AudioSource>().lastPlayed.name);
            Assert.False(Part(Mares[0], "Tool").enabled);
            // 61 seconds of waiting covers the tree's refill time, after which it is alive again
            // at full health with its normal sprite.
            Run("wait 61");
            Assert.True(Tree.IsAlive);
            Assert.Equal((100, "tree"), (Tree.Health, Tree.GetComponent<SpriteRenderer>().sprite.name));
        }

        [Fact]
        public void Build_TheButtonEntersBuildModeAndADragPlacesBlocksForTheirCost()
        {
            Run("click " + WallButton, "mouse " + At(new Vector2(0.5f, -3.5f)));
            Assert.Equal(MouseState.Building, MouseManager.MouseState);
            Assert.Equal("build cursor", Cursor.current.name);
            // The outline snaps to the center of the cell under the pointer.
            Assert.Equal(new Vector3(0.5f, -3.5f, 0f).ToString(), Find("Block Outline").transform.position.ToString());
            // A drag places a block on each cell the pointer passes: x = 0, 1 and 2.
            Run("press 0", "mouse " + At(new Vector2(1.5f, -3.5f)), "mouse " + At(new Vector2(2.5f, -3.5f)), "release 0");
            Assert.Equal(new[] { 0, 1, 2 }, WorldBlocks.Blocks.Keys.Select(k => k.x).OrderBy(x => x));
            // Together with the Break test, this fits a start of 50 wood and a cost of 10 per
            // wooden wall: 50 − 3 × 10 = 20.
            Assert.Equal(20, Wood);
            Run("click " + WallButton);
            Assert.Equal(MouseState.None, MouseManager.MouseState);
        }

        [Fact]
        public void Repair_AClickInBuildModeGivesADamagedBlock50HealthAndItsCrackFollows()
        {
            BuildWalls(new Vector2(0.5f, -3.5f));
            var block = WorldBlocks.GetBlock(new Vector3Int(0, -4, 0));
            var cracks = Find("Cracks").GetComponent<UnityEngine.Tilemaps.Tilemap>().tiles;
            // Setting Health directly also updates the crack tile, so the tilemap shows one crack
            // before any repair.
            block.Health = 25;
            Assert.Equal("crack 4", cracks.Values.Single().name);
            Run("click " + WallButton, "click " + At(new Vector2(0.5f, -3.5f)));
            // Each repair click adds 50 but stops at the durability: 25 becomes 75, then 75
            // becomes 100 rather than 125, and the crack tile is removed at full health.
            Assert.Equal(75, block.Health);
            Assert.Equal("crack 2", cracks.Values.Single().name);
            Run("click " + At(new Vector2(0.5f, -3.5f)));
            Assert.Equal(100, block.Health);
            Assert.Empty(cracks);
        }

        [Fact]
        public void Break_TheBreakButtonRemovesAClickedBlockAndGivesBackHalfItsCost()
        {
            BuildWalls(new Vector2(0.5f, -3.5f), new Vector2(1.5f, -3.5f));
            Run("click " + BreakButton);
            Assert.True(BuildManager.Instance.IsDestroyMode);
            Assert.Equal("destroy cursor", Cursor.current.name);
            Run("click " + At(new Vector2(0.5f, -3.5f)));
            Assert.Equal(new[] { 1 }, WorldBlocks.Blocks.Keys.Select(k => k.x));
            // Half the cost comes back: 50 − 2 × 10 + 10 / 2 = 35.
            Assert.Equal(35, Wood);
        }

        [Fact]
        public void DayAndNight_AtNightMaresSleepAndEnemiesComeEachNight()
        {
            WaitForNight();
            // A short wait after nightfall lets the mares switch to sleep before they are checked.
            Run("wait 0.1");
            Assert.All(Mares, m => Assert.True(Find("Zzz", m.gameObject).activeSelf));
            Assert.All(Mares, m => Assert.Equal("eyes closed", Part(m, "Eyes").sprite.name));
            Assert.Equal(2, Enemies.Count);
            Run("click " + At(Scenes.Mares[0]));
            // At night a click does not select a mare.
            Assert.False(Mares[0].Selected);
            // Night is expected to end within 41 seconds.
            WaitUntil(() => DayNightCycle.WorldTime == WorldTime.Day, 41f);
            Assert.All(Mares, m => Assert.False(Find("Zzz", m.gameObject).activeSelf));
        }

        [Fact]
        public void Enemies_CatchTheNearestMaresAndCarryThemToTheirSpawn()
        {
            WaitForNight();
            // The two enemies catch two mares between them, leaving Mares[1] free.
            WaitUntil(() => Mares.Count(m => m.IsCaught) == 2, 6f);
            Assert.Equal(2, Find("Aspy").GetComponent<Animator>().parameters["Shock"]);
            Assert.All(Enemies, e => Assert.True(e.IsWithMare));
            Assert.False(Mares[1].IsCaught);
            Run("wait 0.1");
            // Enemies carrying a mare move at half of 3.5, that is 1.75.
            Assert.All(Enemies, e => Assert.Equal(3.5f / 2, e.GetComponent<UnityEngine.AI.NavMeshAgent>().speed));
            // The caught mares are removed once carried off, leaving one.
            WaitUntil(() => UnitManager.UnitCount == 1, 8f);
        }

        [Fact]
        public void End_TheGameOverPanelOpensWhenNoMareIsLeftAndELoadsTheMenu()
        {
            // Console output is captured during the long wait and restored in finally, even if the
            // wait fails, so later tests print normally; the captured log is then searched for
            // exception text.
            var console = Console.Out;
            var log = new System.IO.StringWriter();
            Console.SetOut(log);
            try { WaitUntil(() => UnitManager.UnitCount == 0, 180f); }
            finally { Console.SetOut(console); }
            Assert.DoesNotContain("Exception", log.ToString());
            Assert.Equal("Game Over Panel", PopupManager.Instance.OpenedPopup.name);
            Run("key E");
            // From the game-over panel, E loads scene 0.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void Pause_ThePauseButtonStopsTimeAndTheSettingsButtonShowsItsPanel()
        {
            Run("click " + PauseButton);
            Assert.True(Find("Pause Panel").activeSelf);
            Assert.Equal(0f, Time.timeScale);
            // The same point toggles the settings panel open and then closed.
            Run("click 800 380");
            Assert.True(Find("Settings Panel").activeSelf);
            Run("click 800 380");
            Assert.False(Find("Settings Panel").activeSelf);
            Run("click " + PauseButton);
            Assert.False(Find("Pause Panel").activeSelf);
            Assert.Equal(1f, Time.timeScale);
            // Escape closes the pause panel that the click just opened and sets time back to
            // normal speed.
            Run("click " + PauseButton, "key Escape");
            Assert.False(Find("Pause Panel").activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void Looks_EachMareGetsHairTailAndCutieMarkAndBlinksByDay()
        {
            foreach (var mare in Mares)
            {
                // The folder name comes from the part name ("Mane Back" becomes Mares/ManeBacks),
                // matching the folders MareSpritesDatabase loads.
                Assert.All(new[] { "Bang", "Mane Back", "Tail", "Cutie Mark" }, p => Assert.Contains(Part(mare, p).sprite, UnityEngine.Resources.LoadAll<Sprite>("Mares/" + p.Replace(" ", "") + "s")));
                Assert.Equal(Part(mare, "Bang").color, Part(mare, "Tail").color);
                Assert.NotEqual(new Color(1f, 1f, 1f), Part(mare, "Tool").color);
            }
            // A blink: the eyes close within 6 seconds and open again within 1 second.
            WaitUntil(() => Part(Mares[0], "Eyes").sprite.name == "eyes closed", 6f);
            WaitUntil(() => Part(Mares[0], "Eyes").sprite.name == "eyes open", 1f);
        }
    }

    public class MenuJobs : Play
    {
        public MenuJobs() => Start(0);

        [Fact]
        public void Boop_APressOnAspyBoopsHerForTheSetTime()
        {
            // Holding the press for 0.1 seconds shows the booped state, a sound, a scale change
            // and one particle burst.
            Run("mouse 850 500", "press 0", "wait 0.1");
            Assert.Equal("aspy booped", SpriteOf("Aspy"));
            Assert.Contains(Find("Audio Manager").GetComponent<AudioSource>().lastPlayed.name, new[] { "boop", "rare boop" });
            Assert.NotEqual(1f, Find("Aspy").transform.localScale.x);
            Assert.Equal(1, Find("Boop Particles").GetComponent<ParticleSystem>().playCount);
            Assert.Equal((0.56f, 0.56f), (MathF.Round(Find("Boop Particles").transform.position.x, 2), MathF.Round(Find("Boop Particles").transform.position.y, 2)));
            // After release, 0.5 seconds is enough for the sprite and scale to return to normal.
            Run("release 0", "wait 0.5");
            Assert.Equal("aspy", SpriteOf("Aspy"));
            Assert.Equal(1f, Find("Aspy").transform.localScale.x);
        }

        [Fact]
        public void VersionAndBlackScreen_ShowTheVersionAndTheBlackScreenIsOn()
        {
            Assert.Contains("\"v0.1.0\"", Host.Show());
            Assert.True(Find("Black Screen").GetComponent<Image>().enabled);
        }
    }

    public class IntroJobs : Play
    {
        public IntroJobs() => Start(1);

        private static string Text(string name) => Find(name).GetComponent<TMPro.TMP_Text>().text;

        [Fact]
        public void Dialogue_ShowsThePartsOneByOneThenLoadsTheGame()
        {
            // Before any click, the text holds only its first character; one click then shows the
            // full line.
            Assert.Equal(("Aspy", "aspy", "H"), (Text("Name"), SpriteOf("Portrait"), Text("Text")));
            Assert.False(Find("Guide Picture").activeSelf);
            Run("click 800 450");
            Assert.Equal("Hi! I'm Aspy, and these mares are my friends.", Text("Text"));
            Assert.Equal("aspy mouth closed", SpriteOf("Mouth"));
            Run("click 800 450");
            Assert.Equal(("Guide", "guide selecting", "guide mouth open"), (Text("Name"), SpriteOf("Guide Picture"), SpriteOf("Mouth")));
            // Five more clicks advance to where the guide picture is hidden, and the next click
            // loads scene 2.
            Run("click 800 450", "click 800 450", "click 800 450", "click 800 450", "click 800 450");
            Assert.False(Find("Guide Picture").activeSelf);
            Run("click 800 450");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void Skip_EscapeLoadsTheGame()
        {
            // Escape skips the dialogue and loads the game scene at once.
            Run("key Escape");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
