/*
 * Edge-case tests on the game scene that use Play's helpers. They cover camera limits, the cases
 * where selection and building are refused, single counting of a resource mined by several mares,
 * block health bounds, enemies around blocks and over several nights, dawn and the win, and
 * loading the menu without a game over. The constructor starts scene 2 afresh for each test.
 */
using System.Linq;
using JalroNex.Example;
using JalroNex.Game.Building;
using JalroNex.Game.Enemies;
using JalroNex.Game.Mouse;
using JalroNex.Game.UI;
using JalroNex.Game.Units;
using JalroNex.Game.World;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace JalroNex.Tests
{
    public class GameRules : Play
    {
        public GameRules() => Start(2);

        [Fact]
        public void Camera_ZoomAndPositionStayInTheMapAndNothingMovesUnderAPopup()
        {
            var camera = Camera.main;
            // At size 9, each 800 px drag would move the camera 16 units, but after two drags x
            // stays at 16, so the position is held inside the map.
            Run("mouse 800 450", "press 1", "mouse 0 450", "release 1", "mouse 800 450", "press 1", "mouse 0 450", "release 1");
            Assert.Equal((9f, "(16.00, 0.00)"), (camera.orthographicSize, camera.transform.position.ToString()));
            // Zoom is clamped between 2 and 18; at size 18 the position is pulled back to (0, 0),
            // so the position limit depends on zoom.
            Run("scroll 50");
            Assert.Equal((2f, "(16.00, 0.00)"), (camera.orthographicSize, camera.transform.position.ToString()));
            Run("scroll -50");
            Assert.Equal((18f, "(0.00, 0.00)"), (camera.orthographicSize, camera.transform.position.ToString()));
            // With the pause popup open, the wheel and the drag change nothing.
            Run("click " + PauseButton, "scroll 1", "press 1", "mouse 0 450", "release 1");
            Assert.Equal((18f, "(0.00, 0.00)"), (camera.orthographicSize, camera.transform.position.ToString()));
        }

        [Fact]
        public void Selection_AShortDragIsAClickAndNothingIsSelectedInBuildModeOverTheUIUnderAPopupOrAtNight()
        {
            // A drag from one mare to the next is short enough to count as a click, which selects
            // the mare under the release point.
            Run("mouse " + At(Scenes.Mares[0]), "press 0", "mouse " + At(Scenes.Mares[1]), "release 0");
            Assert.Equal(new[] { false, true, false }, Mares.Select(m => m.Selected));
            // Each of these must leave the selection alone: a click in build mode, a box started
            // over the UI at (560, 40), a click under the pause popup, and a click at night.
            Run("click " + WallButton, "click " + At(Scenes.Mares[0]), "click " + WallButton);
            Run("mouse 560 40", "press 0", "mouse 950 550", "release 0");
            Run("click " + PauseButton, "click " + At(Scenes.Mares[0]), "click " + PauseButton);
            WaitForNight();
            Run("click " + At(Scenes.Mares[0]));
            Assert.Equal(new[] { false, true, false }, Mares.Select(m => m.Selected));
        }

        [Fact]
        public void Mine_AResourceMinedByThreeMaresIsCountedOnce()
        {
            // All three mares mine the tree; wood reaching only 100 shows the yield is counted
            // once.
            Run("mouse 600 300", "press 0", "mouse 950 550", "release 0", "click " + At(Scenes.Tree));
            WaitUntil(() => !Tree.IsAlive, 10f);
            // The extra 2 seconds give any late hits time to add wood.
            Run("wait 2");
            Assert.Equal(100, Wood);
        }

        [Fact]
        public void Build_NotOnATakenCellNorOverTheUINorAtNightNorBeyondTheResources()
        {
            // The second click on the same cell places nothing.
            Run("click " + StoneWallButton, "click " + At(new Vector2(0.5f, -3.5f)), "click " + At(new Vector2(0.5f, -3.5f)));
            // With the 50-wood start, one stone wall leaves 45 wood and 10 stone.
            Assert.Equal((1, 10, 45), (WorldBlocks.Blocks.Count, Stone, Wood));
            // The block at (900, 60) costs 10 stone and 5 wood; the first placement empties the
            // stone, so the second is refused and the count rises only to 2.
            Run("click 900 60", "click " + At(new Vector2(1.5f, -3.5f)), "click " + At(new Vector2(2.5f, -3.5f)));
            Assert.Equal((2, 0, 40), (WorldBlocks.Blocks.Count, Stone, Wood));
            // With no stone left, the panel's second button shows BlockButton's default disabled
            // color.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), Find("Block Panel").transform.GetChild(1).GetComponent<Image>().color);
            Run("click " + StoneWallButton, "click " + StoneWallButton);
            Assert.Equal(MouseState.None, MouseManager.MouseState);
            Run("click " + WallButton);
            WaitForNight();
            // At night a click in build mode places nothing and costs nothing.
            Run("click " + At(new Vector2(4.5f, -3.5f)));
            Assert.Equal((2, 40), (WorldBlocks.Blocks.Count, Wood));
        }

        [Fact]
        public void BlockHealth_StaysAtMostItsDurabilityAndAtZeroTheBlockBreaks()
        {
            BuildWalls(new Vector2(0.5f, -3.5f));
            var block = WorldBlocks.GetBlock(new Vector3Int(0, -4, 0));
            // Health is capped at the durability of 100, and dropping to zero or below removes the
            // block and its tile.
            block.Health += 50;
            Assert.Equal(100, block.Health);
            block.Health -= 500;
            Assert.Empty(WorldBlocks.Blocks);
            Assert.Null(WorldBlocks.Instance.Tilemap.GetTile(new Vector3Int(0, -4, 0)));
        }

        [Fact]
        public void Enemies_HitABlockInTheirWayUntilItBreaksAndCatchNoMareThroughIt()
        {
            BuildWalls(new Vector2(2.5f, -0.9f));
            var block = WorldBlocks.GetBlock(new Vector3Int(2, -1, 0));
            var mare = Mares[2];
            WaitForNight();
            // The enemy damages the wall while the mare behind it stays free, and catches her
            // within 3 seconds once the wall is gone.
            WaitUntil(() => block.Health < 100, 10f);
            Assert.False(mare.IsCaught);
            WaitUntil(() => WorldBlocks.Blocks.Count == 0, 10f);
            WaitUntil(() => mare.IsCaught, 3f);
        }

        [Fact]
        public void Enemies_MoreComeEachNightAndAKindComesOnlyFromItsDifficulty()
        {
            WaitForNight();
            // The first night brings two enemies of the basic kind and no brutes; the second
            // brings three and two.
            Assert.Equal((2, 0), (Enemies.Count(e => e.EnemyData.name == "Enemy"), Enemies.Count(e => e.EnemyData.name == "Brute")));
            WaitUntil(() => DayNightCycle.WorldTime == WorldTime.Day, 41f);
            WaitForNight();
            Assert.Equal((3, 2), (Enemies.Count(e => e.EnemyData.name == "Enemy"), Enemies.Count(e => e.EnemyData.name == "Brute")));
        }

        [Fact]
        public void Dawn_EnemiesDropTheirMaresAndVanishAndTheThirdDawnIsAWin()
        {
            Run("mouse 600 300", "press 0", "mouse 950 550", "release 0", "click " + At(Scenes.Tree));
            // Mining first gives the 100 wood the walls need.
            WaitUntil(() => Wood == 100, 10f);
            var corners = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f) };
            // Each spawn point plus the four corner offsets of ±0.5 gives the four cells around
            // it.
            BuildWalls(Scenes.SpawnPoints.SelectMany(p => corners.Select(c => p + c)).ToArray());
            WaitForNight();
            WaitUntil(() => Enemies.Count(e => e.IsWithMare) == 2, 10f);
            WaitUntil(() => DayNightCycle.WorldTime == WorldTime.Day, 41f);
            Run("wait 1");
            // After dawn every caught mare is dropped and back at the scene root.
            Assert.All(Mares, m => Assert.False(m.IsCaught));
            Assert.Equal(3, Mares.Count(m => m.transform.parent == null));
            Run("wait 15");
            // Enemies are gone within 15 seconds, and no popup is open until the win panel appears
            // with all three mares.
            Assert.Empty(Enemies);
            Assert.Null(PopupManager.Instance.OpenedPopup);
            WaitUntil(() => PopupManager.Instance.OpenedPopup != null, 200f);
            Assert.Equal(("Win Panel", 3), (PopupManager.Instance.OpenedPopup.name, UnitManager.UnitCount));
        }

        [Fact]
        public void End_NoGameOverWhileTheMenuLoads()
        {
            // Pressing E at once loads the menu, and no popup may open while it loads.
            Run("key E");
            Assert.True(PopupManager.Instance.OpenedPopup is null);
        }
    }
}
