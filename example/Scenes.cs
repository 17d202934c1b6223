/*
 * Builds the three scenes in code and fills Resources with the data they load. The static
 * constructor runs once, on first use of the class, after the static fields above it are set. It
 * makes the resource, block, enemy and mare-part assets and appends the Menu, Intro and Game
 * builders to SceneManager.builders. Each builder creates objects with Make or Ui, then fills
 * their private serialized fields by name with Set, so a renamed field fails only when that scene
 * is built. Sprites, clips and textures are bare objects carrying only a name, which is what Host
 * prints.
 */
using System;
using System.Linq;
using System.Reflection;
using JalroNex.Game;
using JalroNex.Game.Audio;
using JalroNex.Game.Building;
using JalroNex.Game.Building.UI;
using JalroNex.Game.Enemies;
using JalroNex.Game.Mouse;
using JalroNex.Game.Resources;
using JalroNex.Game.UI;
using JalroNex.Game.Units;
using JalroNex.Game.World;
using JalroNex.Intro;
using JalroNex.Menu;
using NavMeshPlus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace JalroNex.Example
{
    /// <summary>The build's three scenes, made in code as Unity would load them, and the assets they load from Resources.</summary>
    public static class Scenes
    {
        public static readonly Vector2[] Mares = { new(-2f, 0f), new(0f, 0f), new(2f, 0f) };
        public static readonly Vector2 Tree = new(-6f, 4f), Rock = new(6f, 4f);
        /// <summary>
        /// Each becomes an empty root object named Spawn Point 1 or 2, placed with Set and handed
        /// to EnemySpawner.
        /// </summary>
        public static readonly Vector2[] SpawnPoints = { new(-12f, -8f), new(12f, -8f) };

        /// <summary>
        /// Static initialisers run in text order before the static constructor body, so Wood and
        /// Stone exist when Block uses them. Wood starts at 50 and stone at 20.
        /// </summary>
        private static readonly ResourceData Wood = Resource("wood", "Wood", 50), Stone = Resource("stone", "Stone", 20);
        /// <summary>
        /// Five tiles named crack 1 to crack 5, given to WorldBlocks as its break tiles.
        /// </summary>
        private static readonly Tile[] Cracks = Enumerable.Range(1, 5).Select(i => Tile("crack " + i)).ToArray();
        /// <summary>
        /// Made once, when the class initialises, rather than inside Game, so every build of Game
        /// hands the same object to BlockPanel.
        /// </summary>
        private static readonly GameObject BlockButtonPrefab = BlockButton();

        static Scenes()
        {
            Application.version = typeof(UnitManager).Assembly.GetName().Version.ToString(3);
            // Wooden Wall has durability 100 for 10 wood; Stone Wall has 200 for 10 stone and 5
            // wood.
            Block("Wooden Wall", 100, (Wood, 10));
            Block("Stone Wall", 200, (Stone, 10), (Wood, 5));
            // Three sprites per folder, named from the folder lowered with trailing s trimmed:
            // ManeBacks gives maneback 1 to maneback 3, and CutieMarks gives cutiemark 1 to
            // cutiemark 3.
            foreach (var folder in new[] { "Bangs", "ManeBacks", "Tails", "CutieMarks" })
                for (var i = 1; i <= 3; i++)
                    UnityEngine.Resources.Add("Mares/" + folder, Art(folder.ToLower().TrimEnd('s') + " " + i));
            // Enemy has difficulty 1, MaxCountInGen 2 and 25 damage; Brute has difficulty 2,
            // MaxCountInGen 1 and 50 damage.
            Enemy("Enemy", difficulty: 1, count: 2, damage: 25);
            Enemy("Brute", difficulty: 2, count: 1, damage: 50);
            // Appended after any builders already listed, in the order Menu, Intro, Game.
            SceneManager.builders.AddRange(new Action[] { Menu, Intro, Game });
        }

        /// <summary>Makes sure the scenes and assets are registered, before any scene loads.</summary>
        public static void Register() { }

        /// <summary>
        /// Ui positions here share the units of the 1600 by 900 black screen centred at (800, 450).
        /// </summary>
        private static void Menu()
        {
            Camera(5f);
            Make("Event System", null, typeof(EventSystem));
            Make("Audio Manager", null, typeof(AudioSource), typeof(AudioManager));
            var particles = Make("Boop Particles", null, typeof(ParticleSystem));
            var aspy = Ui("Aspy", null, 800, 450, 300, 300, typeof(Image), typeof(AspyBoop));
            aspy.GetComponent<Image>().sprite = Art("aspy");
            // Set returns its target, so several private fields are chained on one component.
            aspy.GetComponent<AspyBoop>().Set("_boopSprite", Art("aspy booped")).Set("_boopSound", Clip("boop")).Set("_rareBoopSound", Clip("rare boop"))
                .Set("_particles", particles.GetComponent<ParticleSystem>()).Set("_time", 0.5f);
            // With raycastTarget false the label does not catch clicks meant for what lies beneath
            // it.
            Ui("Version Text", null, 1540, 30, 100, 40, typeof(TextMeshProUGUI), typeof(VersionText)).GetComponent<TMP_Text>().raycastTarget = false;
            var black = Ui("Black Screen", null, 800, 450, 1600, 900, typeof(Image), typeof(BlackScreen)).GetComponent<Image>();
            black.color = new Color(0f, 0f, 0f);
            // The chained assignment sets both enabled and raycastTarget to false, so the black
            // screen starts hidden and not catching clicks.
            black.enabled = black.raycastTarget = false;
        }

        private static void Intro()
        {
            Camera(5f);
            Make("Skip", null, typeof(EscToSkip));
            var picture = Ui("Guide Picture", null, 800, 620, 500, 300, typeof(Image));
            var portrait = Ui("Portrait", null, 250, 250, 300, 300, typeof(Image));
            // Ui sets the world position after parenting, so these coordinates are absolute, not
            // offsets from Portrait.
            var eyes = Ui("Eyes", portrait.transform, 250, 300, 150, 50, typeof(Image));
            var mouth = Ui("Mouth", portrait.transform, 250, 200, 80, 40, typeof(Image));
            var name = Ui("Name", null, 600, 330, 300, 50, typeof(TextMeshProUGUI));
            var text = Ui("Text", null, 950, 230, 900, 150, typeof(TextMeshProUGUI));
            var aspy = Character("Aspy");
            var guide = Character("Guide");
            // One object carries both DialogueController and Guide.
            var dialogue = Make("Dialogue", null, typeof(DialogueController), typeof(Guide));
            // Items builds the private nested DialoguePart array; each row's values go to its
            // fields by position, character first and text second.
            dialogue.GetComponent<DialogueController>()
                .Set("_parts", Items<DialogueController>("DialoguePart",
                    new object[] { aspy, "Hi! I'm Aspy, and these mares are my friends." },
                    new object[] { guide, "Left-click a mare to select her, or drag a box around several." },
                    new object[] { guide, "Click a tree or a rock to mine it, then build walls from the panel below." },
                    new object[] { aspy, "At night they come for us. Keep the mares safe!" }))
                .Set("_nameText", name.GetComponent<TMP_Text>()).Set("_text", text.GetComponent<TMP_Text>())
                .Set("_mainImage", portrait.GetComponent<Image>()).Set("_eyeImage", eyes.GetComponent<Image>()).Set("_mouthImage", mouth.GetComponent<Image>());
            // GuidePart rows pair a sprite, null in the last row, with a number, in the order of
            // that type's fields.
            dialogue.GetComponent<Guide>().Set("_image", picture.GetComponent<Image>())
                .Set("_guideParts", Items<Guide>("GuidePart", new object[] { Art("guide selecting"), 1 }, new object[] { Art("guide building"), 2 }, new object[] { null, 3 }));
        }

        private static void Game()
        {
            Camera(9f).AddComponent<CameraController>();
            Make("Event System", null, typeof(EventSystem));
            Make("Unit Manager", null, typeof(UnitManager));
            Make("Resource Manager", null, typeof(ResourceManager));
            Make("Mouse Manager", null, typeof(MouseManager)).GetComponent<MouseManager>().Set("_normalCursor", Texture("normal cursor"));
            Make("Popup Manager", null, typeof(PopupManager));
            // With these lengths, night falls at 60 s and day returns at 100 s, 200 s and 300 s.
            // The third return, at 300 s, reaches GameWinOverController's default of three nights.
            Make("Day Night Cycle", null, typeof(DayNightCycle)).GetComponent<DayNightCycle>().Set("_dayLength", 60f).Set("_nightLength", 40f);
            Make("Audio Manager", null, typeof(AudioSource), typeof(AudioManager));
            Make("Block Database", null, typeof(BlockDatabase));
            // The outline renderer is built here and handed to BuildManager as its preview
            // outline.
            var outline = Make("Block Outline", null, typeof(SpriteRenderer));
            outline.GetComponent<SpriteRenderer>().sprite = Art("block outline");
            Make("Build Manager", null, typeof(BuildManager)).GetComponent<BuildManager>()
                .Set("_buildCursor", Texture("build cursor")).Set("_destroyCursor", Texture("destroy cursor")).Set("_previewBlockOutline", outline);
            // RGBA (0.3, 0.6, 1, 0.3): a light blue at 30 percent alpha.
            Make("Unit Selection", null, typeof(UnitSelection)).GetComponent<UnitSelection>().Set("_selectionColor", new Color(0.3f, 0.6f, 1f, 0.3f));

            // Cracks gets no collider, so only the Blocks tilemap takes part in collision and
            // raycasts.
            var cracks = Make("Cracks", null, typeof(Tilemap)).GetComponent<Tilemap>();
            var blocks = Make("Blocks", null, typeof(Tilemap), typeof(TilemapCollider2D), typeof(NavMeshSurface), typeof(WorldBlocks));
            // Tilemap is a public member of WorldBlocks, set directly; the other three are private
            // fields set by name.
            blocks.GetComponent<WorldBlocks>().Tilemap = blocks.GetComponent<Tilemap>();
            blocks.GetComponent<WorldBlocks>().Set("_surface", blocks.GetComponent<NavMeshSurface>()).Set("_breakBlockTiles", Cracks).Set("_breakBlockTilemap", cracks);

            // Mares are named Mare 1 to Mare 3 and placed at Mares[0] to Mares[2].
            for (var i = 0; i < Mares.Length; i++) Mare("Mare " + (i + 1), Mares[i]);
            // Tree yields wood and shows the axe; Rock yields stone and shows the pickaxe.
            ResourceSource("Tree", Tree, Wood, "axe");
            ResourceSource("Rock", Rock, Stone, "pickaxe");
            Make("Enemy Spawner", null, typeof(EnemySpawner)).GetComponent<EnemySpawner>().SpawnPoints =
                SpawnPoints.Select((p, i) => Make("Spawn Point " + (i + 1), null).transform.Set(p)).ToArray();

            var panel = Ui("Block Panel", null, 800, 60, 500, 100, typeof(Image), typeof(HorizontalLayoutGroup), typeof(BlockPanel));
            panel.GetComponent<HorizontalLayoutGroup>().spacing = 10f;
            Ui("Break Button", panel.transform, 0, 0, 80, 80, typeof(Image), typeof(BreakButton)).GetComponent<Image>().sprite = Art("hammer");
            // The panel is its own _panelRoot, the same transform that already holds the break
            // button.
            panel.GetComponent<BlockPanel>().Set("_blockButtonPrefab", BlockButtonPrefab).Set("_panelRoot", panel.transform);

            var pauseMenu = Make("Pause Menu", null, typeof(PauseMenu)).GetComponent<PauseMenu>();
            // Panel returns an inactive object, so the pause panel and everything under it start
            // hidden and Host prints none of it.
            var pausePanel = Panel("Pause Panel", "Paused");
            var settingsPanel = Ui("Settings Panel", pausePanel.transform, 800, 520, 360, 80, typeof(TextMeshProUGUI));
            settingsPanel.GetComponent<TMP_Text>().text = "Settings";
            // The settings panel is hidden separately, inside the already hidden pause panel.
            settingsPanel.SetActive(false);
            Ui("Settings Button", pausePanel.transform, 800, 380, 200, 60, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pauseMenu.ToggleSettingsPanel);
            pauseMenu.Set("_panel", pausePanel).Set("_settingsPanel", settingsPanel);
            // Both buttons call into the single PauseMenu: the settings button calls
            // ToggleSettingsPanel, and this one calls Toggle.
            Ui("Pause Button", null, 1550, 850, 60, 60, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(pauseMenu.Toggle);
            // Both popups come from Panel and start inactive.
            Make("Game Win Over", null, typeof(GameWinOverController)).GetComponent<GameWinOverController>()
                .Set("_gameOverPanel", Panel("Game Over Panel", "Game over! Press E to go to the menu."))
                .Set("_winPanel", Panel("Win Panel", "You won! Press E to go to the menu."));
            // The Animator is listed before AspyShockController, which requires one and reads it
            // in Awake.
            var aspy = Ui("Aspy", null, 80, 820, 120, 120, typeof(Image), typeof(Animator), typeof(AspyShockController));
            aspy.GetComponent<Image>().sprite = Art("aspy");
        }

        /// <summary>
        /// Builds one selectable mare at a world position, tagged Unit, with child renderers for
        /// the selection ring, tool, eyes, sleep marker and hair parts.
        /// </summary>
        private static void Mare(string name, Vector2 position)
        {
            var mare = Make(name, null, typeof(SpriteRenderer), typeof(NavMeshAgent), typeof(Animator), typeof(CircleCollider2D),
                typeof(Rigidbody2D), typeof(Unit), typeof(MareRandomizator));
            mare.tag = "Unit";
            mare.transform.position = position;
            // Rigidbody2D.Step skips kinematic bodies, so mares are never pushed back out of
            // walls. Having a body also keeps the mare's collider out of the static set that step
            // tests against.
            mare.GetComponent<Rigidbody2D>().isKinematic = true;
            mare.GetComponent<SpriteRenderer>().sprite = Art("mare body");
            // Part makes a child sprite renderer and sets its sprite by name; with no name the
            // sprite stays null, as for the bang, mane back, tail and cutie mark.
            SpriteRenderer Part(string part, string sprite = null) =>
                Make(part, mare.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().Set("sprite", sprite == null ? null : Art(sprite));
            var selection = Part("Selection", "selection ring");
            selection.enabled = false;
            var tool = Make("Tool", mare.transform, typeof(SpriteRenderer), typeof(Animator), typeof(Tool));
            tool.GetComponent<SpriteRenderer>().enabled = false;
            tool.GetComponent<Tool>().Set("_spriteRenderer", tool.GetComponent<SpriteRenderer>()).Set("_animator", tool.GetComponent<Animator>());
            var eyes = Part("Eyes", "eyes open");
            // The open-eye sprite is read back from the renderer Part just set, so Part must run
            // first.
            eyes.gameObject.AddComponent<EyesController>().Set("_eyeRenderer", eyes).Set("_openEyeSprite", eyes.sprite).Set("_closedEyeSprite", Art("eyes closed"));
            mare.GetComponent<Unit>().Set("_selectionMarker", selection).Set("_sleepZzz", Part("Zzz", "zzz").gameObject).Set("_tool", tool.GetComponent<Tool>());
            mare.GetComponent<MareRandomizator>().Set("_bang", Part("Bang")).Set("_maneBack", Part("Mane Back")).Set("_tail", Part("Tail"))
                .Set("_cutieMark", Part("Cutie Mark")).Set("_tool", tool.GetComponent<Tool>())
                .Set("_colorableBodyParts", new[] { mare.GetComponent<SpriteRenderer>(), Part("Legs", "mare legs") });
        }

        /// <summary>
        /// Places a mineable source with a 1 by 1.5 box. Asset names come from the lowered name, so
        /// Tree uses tree, mined tree, tree hit and tree break.
        /// </summary>
        private static void ResourceSource(string name, Vector2 position, ResourceData data, string tool)
        {
            var source = Make(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ResourceBase));
            source.transform.position = position;
            source.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
            var renderer = source.GetComponent<SpriteRenderer>().Set("sprite", Art(name.ToLower()));
            var resource = source.GetComponent<ResourceBase>().Set("_resourceData", data).Set("_resourceSpriteRenderer", renderer)
                .Set("_minedSprite", Art("mined " + name.ToLower())).Set("_hitSound", Clip(name.ToLower() + " hit")).Set("_breakedSound", Clip(name.ToLower() + " break"))
                .Set("_hitParticles", Make("Hit Particles", source.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            // ToolSprite and MoveOffset are public and set directly; the offset points 1.2 units
            // to the right.
            resource.ToolSprite = Art(tool);
            resource.MoveOffset = new Vector2(1.2f, 0f);
        }

        /// <summary>
        /// A single button template with an 80 by 80 background and a 60 by 60 icon that does not
        /// catch clicks.
        /// </summary>
        private static GameObject BlockButton()
        {
            var button = Ui("Block Button", null, 0, 0, 80, 80, typeof(Image), typeof(BlockButton));
            button.GetComponent<BlockButton>().Set("_background", button.GetComponent<Image>())
                .Set("_icon", Ui("Icon", button.transform, 0, 0, 60, 60, typeof(Image)).GetComponent<Image>().Set("raycastTarget", false));
            return button;
        }

        /// <summary>
        /// Makes an EnemyData asset and its template object, links them through Prefab and adds the
        /// data to Resources under Enemies.
        /// </summary>
        private static void Enemy(string name, int difficulty, int count, int damage)
        {
            var data = ScriptableObject.CreateInstance<EnemyData>();
            data.name = name;
            data.Difficulty = difficulty;
            data.MaxCountInGen = count;
            data.Damage = damage;
            var enemy = Make(name, null, typeof(SpriteRenderer), typeof(NavMeshAgent), typeof(Animator), typeof(AudioSource),
                typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Enemy));
            // Layer 8, while the ray mask set below is 1, which is layer 0 alone, so a ray cast
            // with that mask skips every enemy.
            enemy.layer = 8;
            enemy.GetComponent<SpriteRenderer>().sprite = Art(name.ToLower());
            enemy.GetComponent<AudioSource>().clip = Clip("enemy run");
            enemy.GetComponent<CircleCollider2D>().radius = 0.4f;
            var hammer = Make("Hammer", enemy.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().Set("sprite", Art("hammer"));
            // The hammer starts hidden.
            hammer.enabled = false;
            // Mare Pos is a child placed one unit above the enemy.
            enemy.GetComponent<Enemy>().Set("_enemyData", data).Set("_marePos", Make("Mare Pos", enemy.transform).transform.Set(new Vector2(0f, 1f)))
                .Set("_hammer", hammer).Set("_goofyAhhCircle", Make("Circle", enemy.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().Set("sprite", Art("circle")))
                .Set("_goofyAhhSound", Clip("caught")).Set("_rayLayerMask", (LayerMask)1);
            data.Prefab = enemy;
            UnityEngine.Resources.Add("Enemies", data);
        }

        /// <summary>
        /// Icon and tile share the lowered name, for example wooden wall; each (resource, count)
        /// pair becomes one ingredient.
        /// </summary>
        private static void Block(string name, int durability, params (ResourceData resource, int count)[] cost)
        {
            var block = ScriptableObject.CreateInstance<BlockData>();
            block.name = name;
            block.Icon = Art(name.ToLower());
            block.Tile = Tile(name.ToLower());
            block.Durability = durability;
            block.Craft = new BlockCraft { Ingredients = cost.Select(c => new BlockCraftIngredient { Resource = c.resource, Count = c.count }).ToArray() };
            UnityEngine.Resources.Add("Blocks", block);
        }

        /// <summary>
        /// name and Name both hold the id, such as wood, while DisplayName holds Wood; the icon is
        /// named by the id too.
        /// </summary>
        private static ResourceData Resource(string name, string displayName, int startCount)
        {
            var data = ScriptableObject.CreateInstance<ResourceData>();
            data.name = data.Name = name;
            data.DisplayName = displayName;
            data.StartCount = startCount;
            data.Icon = Art(name);
            UnityEngine.Resources.Add("World_Resources", data);
            return data;
        }

        /// <summary>
        /// Sprite names are the lowered name plus a suffix, such as guide eyes open.
        /// </summary>
        private static DialogueCharacterData Character(string name)
        {
            var character = ScriptableObject.CreateInstance<DialogueCharacterData>();
            character.name = character.Name = name;
            character.MainSprite = Art(name.ToLower());
            character.EyeOpen = Art(name.ToLower() + " eyes open");
            character.EyeClose = Art(name.ToLower() + " eyes closed");
            character.MouthOpen = Art(name.ToLower() + " mouth open");
            character.MouthClose = Art(name.ToLower() + " mouth closed");
            return character;
        }

        /// <summary>
        /// Tagged MainCamera so Camera.main finds it, and set 10 units back on z.
        /// </summary>
        private static GameObject Camera(float size)
        {
            var camera = Make("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.GetComponent<Camera>().orthographicSize = size;
            return camera;
        }

        /// <summary>
        /// A 500 by 300 popup centred on screen with one label; it starts inactive.
        /// </summary>
        private static GameObject Panel(string name, string text)
        {
            var panel = Ui(name, null, 800, 450, 500, 300, typeof(Image));
            Ui("Text", panel.transform, 800, 450, 460, 80, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>().text = text;
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// A null parent leaves the object at the root; false keeps local values unchanged.
        /// </summary>
        private static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var gameObject = new GameObject(name, components);
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        /// <summary>
        /// RectTransform goes first in the list; the cast below requires the transform to be one.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            var ui = Make(name, parent, components.Prepend(typeof(RectTransform)).ToArray());
            ui.layer = LayerMask.NameToLayer("UI");
            ui.transform.position = new Vector3(x, y, 0f);
            ((RectTransform)ui.transform).sizeDelta = new Vector2(width, height);
            return ui;
        }

        /// <summary>
        /// Sets the local position with z 0 and returns the transform, so it can be used inside a
        /// Select.
        /// </summary>
        private static Transform Set(this Transform transform, Vector2 position)
        {
            transform.localPosition = position;
            return transform;
        }

        /// <summary>Sets a serialized field by its name, as Unity's loader does.</summary>
        private static T Set<T>(this T target, string field, object value)
        {
            FieldInfo info = null;
            for (var type = target.GetType(); info == null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.SetValue(target, value);
            return target;
        }

        private static Array Items<TOwner>(string typeName, params object[][] rows)
        {
            // Only non-public nested types are found; a public one gives null, and CreateInstance
            // then throws.
            var type = typeof(TOwner).GetNestedType(typeName, BindingFlags.NonPublic);
            var items = Array.CreateInstance(type, rows.Length);
            for (var i = 0; i < rows.Length; i++)
            {
                var item = Activator.CreateInstance(type, true);
                // Values go to public fields by position: a short row leaves the rest at their
                // defaults, and a long one throws.
                for (var j = 0; j < rows[i].Length; j++) type.GetFields()[j].SetValue(item, rows[i][j]);
                items.SetValue(item, i);
            }
            return items;
        }

        /// <summary>
        /// Each call makes a new object, so two Art("aspy") calls give two sprites that only share
        /// a name.
        /// </summary>
        private static Sprite Art(string name) => new() { name = name };
        private static Tile Tile(string name) => new() { name = name, sprite = Art(name) };
        private static AudioClip Clip(string name) => new() { name = name };
        private static Texture2D Texture(string name) => new(32, 32) { name = name };
    }
}
