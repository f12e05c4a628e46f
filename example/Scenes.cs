/*
 * Builds each scene from code: Register gives Host one builder per build index, and each builder
 * creates objects, components and field values in the order the scripts need them. Helpers keep
 * the wiring short: Obj places an object relative to its parent, Box adds a collider and a sprite
 * of the same size, and Animate attaches named clips that carry animation events. Scene 0 creates
 * the "Global" tree with the managers, the UI panels and the player, plus the mark orb that Enemy
 * later reads from _orb. This means Menu must run before any enemy is built. Scenes 1 and 2 each
 * make their own hidden "Prefabs" holder for their templates.
 */
using System;
using System.Linq;
using CommonEntity;
using CommonEntity.Volume;
using Environment;
using Manager;
using Panel;
using Unit;
using Unit.Boss;
using Unit.Enemy;
using Unit.Player;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace Example
{
    /// <summary>
    /// What the scene files would hold: scene 0, the menu with the global objects and the player;
    /// 1, the first level; 2, the boss fight. Art is a blank placeholder. A prefab is an object
    /// under an inactive "Prefabs" holder, so it never runs itself and is copied by Instantiate.
    /// </summary>
    public static class Scenes
    {
        // The mark orb that enemies drop: the first menu's, kept with the global objects.
        private static GameObject _orb;

        /// <summary>
        /// Maps build indexes 0, 1 and 2 to the menu, level 1 and boss fight builders.
        /// </summary>
        public static void Register()
        {
            Host.Register(0, Menu);
            Host.Register(1, Level1);
            Host.Register(2, BossFight);
        }

        #region Helpers

        /// <summary>
        /// SetParent with worldPositionStays false makes x and y local to the parent; with no
        /// parent they are world coordinates at the scene root.
        /// </summary>
        private static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// The object is made inactive at creation, so everything later parented under it is
        /// inactive in the hierarchy too. That is how panels and prefab holders start out.
        /// </summary>
        private static GameObject Hidden(string name, Transform parent)
        {
            var go = Obj(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// The SpriteRenderer copies the collider size because IsGrounded casts its ray for half
        /// the sprite height plus 0.1. A 3-high player therefore looks 1.6 down from its centre.
        /// </summary>
        private static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            go.AddComponent<SpriteRenderer>().size = box.size;
            return box;
        }

        private static void Body(GameObject go, RigidbodyType2D type = RigidbodyType2D.Dynamic) =>
            go.AddComponent<Rigidbody2D>().bodyType = type;

        /// <summary>
        /// Ground objects sit at the root and carry the Ground component, which is what
        /// IsGrounded's raycast hits are checked for.
        /// </summary>
        private static GameObject Ground(string name, float x, float y, float width, float height)
        {
            var go = Obj(name, null, x, y);
            Box(go, width, height);
            go.AddComponent<Ground>();
            return go;
        }

        /// <summary>
        /// intParameter is passed to the named method, which is how the same AttackAnimEvent
        /// receives 0 or 1.
        /// </summary>
        private static AnimationEvent At(float time, string functionName, int intParameter = 0) =>
            new AnimationEvent { time = time, functionName = functionName, intParameter = intParameter };

        private static AnimationClip Clip(string name, float length, bool loop = false, params AnimationEvent[] events) =>
            new AnimationClip { name = name, length = length, isLooping = loop, events = events };

        /// <summary>
        /// The controller holds only clips and no transitions; Stance adds transitions where a
        /// combo needs them.
        /// </summary>
        private static Animator Animate(GameObject go, params AnimationClip[] clips)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
            return animator;
        }

        /// <summary>
        /// The click-sound listener is added first, so the sound plays before the button's own
        /// action.
        /// </summary>
        private static void Button(string name, Transform parent, Action onClick)
        {
            var button = Obj(name, parent).AddComponent<Button>();
            button.onClick.AddListener(() => AudioManager.instance.PlayButtonClickSound());
            button.onClick.AddListener(onClick);
        }

        private static Slider Slider(string name, Transform parent) => Obj(name, parent).AddComponent<Slider>();

        /// <summary>
        /// Children are named name0 to name(count-1), so Row&lt;Toggle&gt;("Mark", t, 7) makes
        /// Mark0 to Mark6.
        /// </summary>
        private static T[] Row<T>(string name, Transform parent, int count) where T : Component, new() =>
            Enumerable.Range(0, count).Select(i => Obj(name + i, parent).AddComponent<T>()).ToArray();

        #endregion

        #region Scene 0: menu

        private static void Menu()
        {
            // MenuScript sits at the scene root, outside the Global tree.
            Obj("MenuScript").AddComponent<MenuScript>();
            Ground("MenuFloor", 0, -1, 400, 2);

            // Everything under this tagged object is built here in scene 0: audio, cameras,
            // projectiles, managers, canvas and player.
            var global = Obj("Global", tag: "Global");
            global.AddComponent<Persistent>();
            var prefabs = Hidden("Prefabs", global.transform);
            // The orb is a template under the inactive Prefabs holder and is what enemies get as
            // spritePrefeb.
            var orb = Obj("SpriteMark", prefabs.transform);
            orb.AddComponent<CircleCollider2D>();
            orb.AddComponent<SpriteMark>();
            // Only the first menu build sets _orb; an orb made by a later menu load is built but
            // not stored.
            if (_orb == null)
                _orb = orb;

            var audioObject = Obj("AudioManager", global.transform);
            var audio = audioObject.AddComponent<AudioManager>();
            audio.musicSource = audioObject.AddComponent<AudioSource>();
            audio.sfxSource = audioObject.AddComponent<AudioSource>();
            // Each public AudioClip field of AudioManager gets a blank clip named after the field,
            // so State can print the music clip's name.
            foreach (var field in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
                field.SetValue(audio, new AudioClip { name = field.Name });

            var cameraManager = Obj("CameraManager", global.transform).AddComponent<CameraManager>();
            // The main camera is a child of CameraManager at local height 1.
            var mainCamera = Obj("Main Camera", cameraManager.transform, 0, 1, "MainCamera").AddComponent<Camera>();
            cameraManager.mainCamera = mainCamera;
            Obj("UI Camera", global.transform, tag: "UIC").AddComponent<Camera>();
            Obj("HeadUI", global.transform, tag: "UICollection");
            var projectiles = Obj("Projectiles", global.transform);
            projectiles.AddComponent<ProjectileManager>();

            var ui = Obj("UIManager", global.transform).AddComponent<UIManager>();
            // GameManager gets the UIManager here; Program.State reaches the panels through
            // GameManager.Instance.ui.
            Obj("GameManager", global.transform).AddComponent<GameManager>().ui = ui;
            var canvas = Obj("Canvas", global.transform).transform;

            // The main menu canvas itself stays active while every panel under it starts hidden;
            // all three Back buttons call GoBack.
            ui.mainMenuCanvas = Obj("MainMenuCanvas", canvas);
            var menu = ui.mainMenuCanvas.transform;
            ui.startScreen = Hidden("StartScreen", menu);
            ui.mainMenuPanel = Hidden("MainMenuPanel", menu);
            Button("StartGame", ui.mainMenuPanel.transform, ui.ShowStartGameMenu);
            Button("Settings", ui.mainMenuPanel.transform, ui.ShowSettingsMenu);
            Button("Credits", ui.mainMenuPanel.transform, ui.ShowCreator);
            Button("Quit", ui.mainMenuPanel.transform, ui.QuitGame);
            ui.startGamePanel = Hidden("StartGamePanel", menu);
            Button("NewGame", ui.startGamePanel.transform, ui.StartNewGame);
            Button("Continue", ui.startGamePanel.transform, ui.ContinueGame);
            Button("Back", ui.startGamePanel.transform, ui.GoBack);
            ui.settingsPanel = Hidden("SettingsPanel", menu);
            Button("Back", ui.settingsPanel.transform, ui.GoBack);
            ui.creatorPanel3 = Hidden("CreditsPanel", menu);
            Button("Back", ui.creatorPanel3.transform, ui.GoBack);

            // The option, credits and ending panels are children of the pause panel, so they can
            // only show while it is active.
            ui.pausePanel = Hidden("PausePanel", canvas);
            var pause = ui.pausePanel.transform;
            Button("Resume", pause, ui.ResumeBtn);
            Button("Options", pause, ui.OptionBtn);
            Button("PauseCredits", pause, ui.CreatorBtn);
            Button("MainMenu", pause, ui.MainManuBtn);
            ui.optionPanel = Hidden("OptionPanel", pause);
            Button("Close", ui.optionPanel.transform, ui.CloseOptionBtn);
            ui.creatorPanel = Hidden("PauseCreditsPanel", pause);
            Button("CloseCredits", ui.creatorPanel.transform, ui.CloseCreatorBtn);
            ui.creatorPanel2 = Hidden("EndingPanel", pause);

            // Two copies of each volume slider: in the settings panel and in the pause options.
            ui.volumeSlider = new[] { ui.settingsPanel, ui.optionPanel }.Select(p => Slider("MasterVolume", p.transform)).ToArray();
            ui.sfxVolumeSlider = new[] { ui.settingsPanel, ui.optionPanel }.Select(p => Slider("EffectsVolume", p.transform)).ToArray();
            ui.musicVolumeSlider = new[] { ui.settingsPanel, ui.optionPanel }.Select(p => Slider("MusicVolume", p.transform)).ToArray();

            ui.Loading = Hidden("Loading", canvas);
            ui.HUD = Hidden("HUD", canvas);
            // The HP object holds the HPBar slider that State finds with GetComponentInChildren.
            var hp = Obj("HP", ui.HUD.transform);
            Slider("HPBar", hp.transform);
            var marks = Obj("Marks", ui.HUD.transform);

            ui.deathPanel = Hidden("DeathPanel", canvas);
            // The death image and the two rows are children of the hidden death panel; each row
            // holds one button.
            var deathPanel = ui.deathPanel.AddComponent<DeathPanel>();
            deathPanel.panelImage = Obj("DeathImage", ui.deathPanel.transform);
            deathPanel.deathImage = deathPanel.panelImage.AddComponent<Image>();
            deathPanel.retryBtn = Obj("RetryRow", ui.deathPanel.transform);
            Button("Retry", deathPanel.retryBtn.transform, ui.RetryBtn);
            deathPanel.mainMenuBtn = Obj("MainMenuRow", ui.deathPanel.transform);
            Button("MainMenu", deathPanel.mainMenuBtn.transform, ui.MainManuBtn);

            // The player is built last, once the prefab holder, projectile parent and HUD objects
            // it is given exist.
            Player(global.transform, prefabs.transform, projectiles.transform, hp, marks);
        }

        private static void Player(Transform global, Transform prefabs, Transform projectiles, GameObject hp, GameObject marks)
        {
            // The slash effect ends itself: its single clip calls CommonDestroyFuc at 0.3 s, the
            // clip's end.
            var slash = Obj("Slash", prefabs);
            Animate(slash, Clip("Slash", 0.3f, false, At(0.3f, "CommonDestroyFuc")));
            slash.AddComponent<CommonDestroy>();

            // The player bullet is a kinematic trigger, so it reports overlaps instead of being
            // pushed by physics.
            var bullet = Obj("PlayerBullet", prefabs);
            Box(bullet, 0.5f, 0.3f, true);
            Body(bullet, RigidbodyType2D.Kinematic);
            var playerBullet = bullet.AddComponent<PlayerBullet>();
            playerBullet.slash = slash;
            playerBullet.direction = true;
            playerBullet.damage = 15;
            playerBullet.originSpeed = 8;
            playerBullet.maxSpeed = 20;
            playerBullet.accelerate = 20;
            playerBullet.maxRange = 12;

            // Under Global at local (0, 1.5) with a 3-high box, the player's bottom sits at y = 0,
            // the top of the menu floor centred at -1 with height 2.
            var player = Obj("Player", global, 0, 1.5f, "Player");
            Body(player);
            Box(player, 1, 3);
            player.AddComponent<Animator>();
            var unit = player.AddComponent<Player>();
            unit.bullet = bullet;
            unit.shootWindow = Obj("ShootPoint", player.transform, 0.8f, 0.3f).transform;
            unit.projectileCollection = projectiles;
            player.AddComponent<BaseUnitAnimator>();

            // Melee attacks hit in AttackAnimEvent(0), ranged ones shoot in AttackAnimEvent(1). The
            // combo goes on to the next attack where J has cleared NeedBuffer by the clip's end.
            RuntimeAnimatorController Stance(int mask) => new RuntimeAnimatorController
            {
                animationClips = new[]
                {
                    Clip("Idle", 1, true),
                    Clip("Attack0", 0.4f, false, At(0.15f, "AttackAnimEvent", mask), At(0.3f, "SetBufferTrue")),
                    Clip("Attack1", 0.4f, false, At(0.15f, "AttackAnimEvent", mask), At(0.3f, "SetBufferTrue")),
                    Clip("Attack_plus", 0.5f, false, At(0.2f, "AttackAnimEvent", mask)),
                    Clip("JumpStart", 0.3f),
                    Clip("ChangeState", 0.5f, false, At(0.5f, "ChangeOver")),
                    Clip("Die", 1),
                },
                transitions = new[]
                {
                    new AnimatorTransition { from = "Attack0", to = "Attack1", parameter = "NeedBuffer", value = false },
                    new AnimatorTransition { from = "Attack1", to = "Attack_plus", parameter = "NeedBuffer", value = false },
                }
            };
            var controller = player.AddComponent<PlayerController>();
            controller.meleeSprite = new Sprite { name = "PlayerMelee" };
            controller.rangedSprite = new Sprite { name = "PlayerRanged" };
            // Stance(0) feeds mask 0 to the melee controller's attack events and Stance(1) feeds
            // mask 1 to the ranged one.
            controller.meleeAnimatorController = Stance(0);
            controller.rangedAnimatorController = Stance(1);
            controller.maxHealthPoint = 100;
            controller.maxSpeed = 6;
            controller.attackingSlowCoefficient = 0.3f;
            controller.jumpPower = 10;
            controller.dashPower = 14400;
            controller.maxJumpTime = 2;
            controller.meleeAttackDamage = new[] { 20f, 30f };
            controller.maxMarkStacks = 3;
            controller.markDamageCoefficient = 0.2f;
            controller.markDamage = 10;
            controller.devourCooldown = 3;
            controller.needExp = 3;
            controller.levelInterval = 2;
            controller.HP = hp;
            controller.Mark = marks;
            // Seven toggles are built while maxMarkStacks is 3; State reports how many are shown
            // and how many are on.
            controller.Marks = Row<Toggle>("Mark", marks.transform, 7).Select(t => t.gameObject).ToArray();
            controller.slash = slash;

            // As a child one unit ahead, the melee zone flips sides when ChangeNowFacingRight
            // mirrors the player's scale.
            var melee = Obj("MeleeZone", player.transform, 1, 0);
            Box(melee, 2, 3, true);
            melee.AddComponent<MeleeTrigger>();
            // The devour zone is centred on the player and 4 wide, reaching 2 units to each side.
            var devour = Obj("DevourZone", player.transform);
            Box(devour, 4, 3, true);
            devour.AddComponent<DevourTrigger>();
        }

        #endregion

        #region Enemies

        /// <summary>
        /// A head health bar template: a holder with one Slider child named Bar, placed under the
        /// given prefab holder.
        /// </summary>
        private static GameObject HeadUI(Transform prefabs)
        {
            var bar = Obj("HealthBar", prefabs);
            Slider("Bar", bar.transform);
            return bar;
        }

        /// <summary>
        /// A head mark template holding seven Image children, Mark0 to Mark6.
        /// </summary>
        private static GameObject MarkUI(Transform prefabs)
        {
            var marks = Obj("MarkBar", prefabs);
            Row<Image>("Mark", marks.transform, 7);
            return marks;
        }

        /// <summary>
        /// Each call builds its own bullet template named after the enemy, under the same prefab
        /// holder as the head UI templates.
        /// </summary>
        public static EnemyController Enemy(string name, Transform parent, float x, float y, bool melee, Transform prefabs)
        {
            var bullet = Obj(name + "Bullet", prefabs);
            Box(bullet, 0.5f, 0.3f, true);
            Body(bullet, RigidbodyType2D.Kinematic);
            var bulletParent = bullet.AddComponent<EnemyBullet>();
            bulletParent.originSpeed = 6;
            bulletParent.maxSpeed = 6;
            bulletParent.maxRange = 10;
            bulletParent.damage = 10;
            bulletParent.direction = true;

            // x and y are local to parent, so a minion built under a prefab holder sits at that
            // holder's origin.
            var go = Obj(name, parent, x, y, "Enemy");
            Body(go);
            Box(go, 1, 2);
            Animate(go, Clip("Idle", 1, true), Clip("Wearing", 0.5f),
                Clip("Attack", 0.4f, false, At(0.2f, "AttackAnimEvent")), Clip("Die", 1));
            var unit = go.AddComponent<Enemy>();
            unit.bullet = bullet;
            unit.shootWindow = Obj("ShootPoint", go.transform, 0.7f, 0.2f).transform;
            go.AddComponent<EnemyAnimator>();
            // Children are added in the order ShootPoint, Head, AttackZone, so Head is child index
            // 1; Level1 reads the head with GetChild(1).
            Obj("Head", go.transform, 0, 1.3f);

            var controller = go.AddComponent<EnemyController>();
            controller.maxHealthPoint = 60;
            controller.maxSpeed = 3;
            controller.attackingSlowCoefficient = 0.2f;
            controller.jumpPower = 7;
            controller.meleeAttackDamage = new[] { 10f };
            controller.isMelee = melee;
            // Reads _orb when the enemy is built, so it is only set if Menu has already run.
            controller.spritePrefeb = _orb;
            controller.seeSight = 8;
            // Melee enemies close to 1.5 units before stopping, and ranged ones stay 6 away.
            controller.chaseRange = melee ? 1.5f : 6;
            controller.maxChasingRange = 12;
            controller.maxIdleFloat = 1;
            controller.moveWaiting = 2;
            controller.attackWait = 1.5f;
            controller.wearingTime = 0.5f;
            controller.deathTime = 3;
            controller.healthBarUI = HeadUI(prefabs);
            controller.stackUI = MarkUI(prefabs);

            // The reach in which an enemy stays engaged and its melee attack hits.
            var zone = Obj("AttackZone", go.transform, melee ? 0.8f : 0);
            // The melee zone, offset 0.8 and 2 wide, covers local x from -0.2 to 1.8; the ranged
            // zone, centred and 13 wide, covers -6.5 to 6.5.
            Box(zone, melee ? 2 : 13, 3, true);
            zone.AddComponent<EnemyMeleeTrigger>();
            return controller;
        }

        #endregion

        #region Scene 1: level 1

        /// <summary>
        /// Level 1 is a long corridor with a platform, two save points, a hint, a potion, a glow,
        /// two enemies and the door to the boss.
        /// </summary>
        private static void Level1()
        {
            Obj("Level1Script").AddComponent<Level1Script>();
            Obj("PlayerStart", null, 0, 1.5f, "PlayerStart");
            // This scene's templates go under its own hidden holder at the root, not under Global.
            var prefabs = Hidden("Prefabs", null).transform;
            // The floor is centred at 50 and 130 wide, so it spans -15 to 115 with its top at y =
            // 0; the walls at -12 and 112 stand on it.
            Ground("Floor", 50, -1, 130, 2);
            Ground("LeftWall", -12, 5, 2, 12);
            Ground("RightWall", 112, 5, 2, 12);
            // The rock is 1.5 high and centred at 0.75, so it rests on the floor top.
            Ground("Rock", 30, 0.75f, 1, 1.5f);
            // Box returns the collider, so .gameObject is needed to add PlatformVolume to the same
            // object.
            Box(Obj("Platform", null, 20, 4), 6, 1.2f).gameObject.AddComponent<PlatformVolume>();

            var volumes = Obj("Volumes", tag: "Volume");
            // Save point 1 stands at x = 5 and save point 2 at x = 60, both under the
            // Volume-tagged parent.
            foreach (var (number, x) in new[] { (1, 5f), (2, 60f) })
            {
                var savePoint = Obj("SavePoint" + number, volumes.transform, x, 1.5f);
                Box(savePoint, 2, 3, true);
                savePoint.AddComponent<SaveVolume>().savePointNum = number;
            }

            var hintArea = Obj("HintArea", null, 10, 1.5f);
            Box(hintArea, 4, 3, true);
            // The hint starts hidden as a child of its trigger area.
            hintArea.AddComponent<ShowUIVolume>().hint = Hidden("Hint", hintArea.transform);
            var potion = Obj("HealPotion", null, 14, 0.5f);
            Box(potion, 1, 1, true);
            potion.AddComponent<HealPotion>().healPoint = 30;
            var glow = Obj("Glow", null, 16, 3);
            glow.AddComponent<Glow>().glow = Obj("Light", glow.transform);

            var enemies = Obj("Enemies").transform;
            // The melee guard stands at x = 36 and the ranged enemy at x = 50; only the guard gets
            // a separate mark updater.
            var guard = Enemy("MeleeEnemy", enemies, 36, 1, true, prefabs);
            Enemy("RangedEnemy", enemies, 50, 1, false, prefabs);
            // The updater is its own root object pointing at the guard's Head child (index 1) and
            // at its controller.
            var updater = Obj("MeleeEnemyMarks").AddComponent<EnemyStackUIUpdater>();
            updater.stackImages = Row<Image>("Mark", updater.transform, 7);
            updater.enemyHeadTransform = guard.transform.GetChild(1);
            updater.enemyController = guard;

            // The boss door is a trigger at x = 100, inside the right wall at 112.
            var bossDoor = Obj("EnterBoss", null, 100, 1.5f);
            Box(bossDoor, 2, 3, true);
            bossDoor.AddComponent<EnterBossVolume>();
        }

        #endregion

        #region Scene 2: boss fight

        /// <summary>
        /// The boss room is a walled floor from -20 to 20 with its top at y = -3, holding a boss,
        /// its HUD, its templates and a finish trigger.
        /// </summary>
        private static void BossFight()
        {
            Obj("BossFightScript").AddComponent<BossFightScript>();
            // With the floor top at -3 and a 3-high player, a start height of -1.5 puts the
            // player's feet on the floor.
            Obj("PlayerStart", null, -10, -1.5f, "PlayerStart");
            var prefabs = Hidden("Prefabs", null).transform;
            Ground("Floor", 0, -4, 40, 2);
            Ground("LeftWall", -17, 2, 2, 14);
            Ground("RightWall", 17, 2, 2, 14);

            // The boss bullet template is a kinematic trigger with a lifeTime of 6.
            var bullet = Obj("BossBullet", prefabs);
            Box(bullet, 0.5f, 0.5f, true);
            Body(bullet, RigidbodyType2D.Kinematic);
            var bossBullet = bullet.AddComponent<BossBullet>();
            bossBullet.lifeTime = 6;

            var pillar = Obj("LightningPillar", prefabs);
            Box(pillar, 1.5f, 5, true);
            // The pillar's one clip calls HitPlayer at 0.5 s and DestroySelf at its 0.8 s end.
            Animate(pillar, Clip("Strike", 0.8f, false, At(0.5f, "HitPlayer"), At(0.8f, "DestroySelf")));
            pillar.AddComponent<BossThander>().damage = 20;

            // The HUD is a root object whose health slider and mark bar both start inactive, so
            // State prints the HUD as hidden until they are turned on.
            var hud = Obj("BossHUD");
            var healthBar = Slider("BossHealth", hud.transform);
            healthBar.gameObject.SetActive(false);
            var markBar = Hidden("BossMarks", hud.transform);

            // The 4-high boss centred at -1 has its bottom at -3, on the floor top; unlike the
            // other units it gets no Rigidbody2D.
            var go = Obj("Boss", null, 8, -1, "Boss");
            Box(go, 2, 4);
            Animate(go, Clip("Idle", 1, true), Clip("Attack", 0.8f), Clip("Die", 1.5f, false, At(1.5f, "DieFuc")));
            var boss = go.AddComponent<Boss>();
            boss.idleCount = 2;
            boss.attackSequencer = new[] { 1, 2, 3 };
            boss.followSpeed = 4;
            boss.shotGunSpeed = 3;
            boss.maxHealth = 300;
            boss.summonHealth = 150;
            boss.bulletPrefab = bullet;
            boss.lightningPillarPrefab = pillar;
            boss.shootPoint = Obj("ShootPoint", go.transform, 0, 1.5f).transform;
            // The minion is built by Enemy under the hidden holder, so it is an inactive template;
            // its bullet and head UI templates sit beside it.
            boss.minion = Enemy("Minion", prefabs, 0, 0, true, prefabs).gameObject;
            boss.bossHealthBar = healthBar;
            boss.bossMarkBar = markBar;
            boss.bossMarks = Row<Toggle>("Mark", markBar.transform, 7);
            boss.bossHUD = hud;

            // The finish trigger sits at x = 14, behind the boss and inside the right wall at 17.
            var finish = Obj("Finish", null, 14, -1.5f);
            Box(finish, 2, 3, true);
            finish.AddComponent<TestGameFinishVolume>();
        }

        #endregion
    }
}
