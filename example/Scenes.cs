/*
 * Builds a scene's objects in code when Host's level loader calls Build with a level name. Build
 * forgets the previous lists and always adds a SaveGame root. It then builds either the menu or
 * the game, and finally switches on every recorded root. Root makes and records an inactive
 * top-level object, while Child and Add hang objects under a parent at a local position. Trigger,
 * Clips and Camera attach commonly needed components. The Cameras list is read by Host.Show, and
 * the game build reads Runner.NextLoadLevel to decide the intro and which level data to use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the two scenes, "Menu" and "Game", as the engine would load them from their scene files: the
/// project's scripts on GameObjects with the children and fields they look up. Art is a blank placeholder.
/// Every root is built inactive and switched on at the end, so that Awake runs once the fields are set.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Holds only objects made by Root; everything else becomes active through its root. Build
    /// clears the list without touching the objects of the previous scene.
    /// </summary>
    private static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Every camera of the scene.
    /// </summary>
    public static readonly List<Camera> Cameras = new List<Camera>();

    /// <summary>
    /// Any name other than "Menu" builds the game scene.
    /// </summary>
    public static void Build(string level)
    {
        roots.Clear();
        Cameras.Clear();
        // SaveGame is the first root in both scenes, so it is switched on before the others.
        Root("SaveGame").AddComponent<SaveGameBehaviour>();
        if (level == "Menu")
        {
            BuildMenu();
        }
        else
        {
            BuildGame();
        }
        // Roots are switched on in the order they were made.
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    private static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Starting inactive keeps every child added later inactive in the hierarchy until the
        // final SetActive.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        // Positions are local to the parent: Child(statues, "Statue2", 40) sits 40 along x from
        // Statues.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static T Add<T>(GameObject parent, string name, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Child(parent, name, x, y, z).AddComponent<T>();
    }

    private static Collider Trigger(GameObject go)
    {
        Collider collider = go.AddComponent<Collider>();
        // Trigger colliders are the ones that Host.Touch hands contact messages to.
        collider.isTrigger = true;
        return collider;
    }

    private static Animation Clips(GameObject go, params string[] names)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (string name in names)
        {
            // Every clip is a placeholder one unit long, registered under the name scripts play it
            // by.
            animation.AddClip(new AnimationClip { length = 1 }, name);
        }
        return animation;
    }

    /// <summary>
    /// A camera that only gives a pose to move to draws nothing: it is disabled.
    /// </summary>
    private static Camera Camera(GameObject parent, string name, float x, float y, float z, float horizontalFov = 90, bool enabled = true)
    {
        Camera camera = Add<Camera>(parent, name, x, y, z);
        // Each camera is registered even when disabled, and Host.Show does the filtering.
        Cameras.Add(camera);
        camera.gameObject.AddComponent<CameraHorizontalFov>().HorizontalFieldOfView = horizontalFov;
        camera.enabled = enabled;
        return camera;
    }

    private static void BuildMenu()
    {
        Root("Gui").AddComponent<Gui2>();
        GameObject store = Root("Store");
        store.AddComponent<KongregateIntegration>();
        store.AddComponent<StoreManager>();
        Root("Achievements").AddComponent<Achievements.AchievementManager>();
        Root("Downloader").AddComponent<AssetBundlesDownloader>();
        Root("Loading").AddComponent<LoadingScreen>();
        GameObject elder = Root("ElderIntro");
        elder.AddComponent<ElderIntro>();
        Clips(elder, "Intro");

        GameObject map = Root("Map");
        GameObject statues = Child(map, "Statues");
        // One statue per entry of RunnerLevels.Statues, 40 apart along x: Statue1 is at 0 and
        // Statue2 is at 40.
        for (int s = 0; s < RunnerLevels.Statues.Count; s++)
        {
            GameObject statue = Child(statues, "Statue" + (s + 1), 40 * s);
            statue.AddComponent<RunnerStatue>();
            List<string> clips = new List<string> { "End" };
            // Part p gets a renderer named RunnerMenu.partNames[p], 2p units up, and a clip of the
            // same name after "End". This needs partNames to be at least as long as the statue's
            // part list.
            for (int p = 0; p < RunnerLevels.Statues[s].Count; p++)
            {
                Add<Renderer>(statue, RunnerMenu.partNames[p], 0, 2 * p);
                clips.Add(RunnerMenu.partNames[p]);
            }
            Clips(statue, clips.ToArray());
            // The two pose cameras are disabled, so they only give positions to move to.
            Camera(statue, "CameraLevels", 0, 5, -30, 90, false);
            Camera(statue, "CameraCloseup", 0, 8, -15, 60, false);
        }
        GameObject levelButtons = Child(map, "LevelButtons");
        List<Gui2LevelButton> buttons = new List<Gui2LevelButton>();
        // Button names are one-based while LevelIndex is zero-based: Level3 has LevelIndex 2 and
        // sits at x 16, y -3.
        for (int i = 0; i < RunnerLevels.LevelCount; i++)
        {
            Gui2LevelButton button = Add<Gui2LevelButton>(levelButtons, "Level" + (i + 1), 8 * i, -3);
            button.LevelIndex = i;
            buttons.Add(button);
        }
        // The array order matches LevelIndex, and Host.Click indexes into it.
        levelButtons.AddComponent<LevelButtons>().Buttons = buttons.ToArray();
        Add<ParticleSystem>(map, "Particles");

        RunnerMenu menu = Add<RunnerMenu>(map, "Menu");
        menu.StatuesParent = statues;
        menu.CameraEndGame = Camera(map, "CameraEndGame", 20, 10, -40, 90, false);
        menu.CameraEndless = Camera(map, "CameraEndless", -30, 5, -25, 90, false);
        menu.EndGameParticles = Add<ParticleSystem>(map, "EndGameParticles");
        menu.EndlessButtons = Add<EndlessButtonsView>(map, "EndlessButtons", -30);

        // The menu camera starts at (0, 5, -30), which is the pose of the first statue's
        // CameraLevels, since Statue1 is at the origin.
        GameObject cameraObject = Root("MenuCamera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 5, -30);
        // Registered directly rather than through the Camera helper, so it keeps the default field
        // of view of CameraHorizontalFov.
        Cameras.Add(cameraObject.AddComponent<Camera>());
        cameraObject.AddComponent<CameraHorizontalFov>();
        RunnerMenuCamera menuCamera = cameraObject.AddComponent<RunnerMenuCamera>();
        // A collider scaled to 120 by 50 at (20, 5) under Map becomes the camera's normal bounding
        // box.
        GameObject bounds = Child(map, "Bounds", 20, 5);
        bounds.transform.localScale = new Vector3(120, 50, 1);
        menuCamera.BoundingBoxNormal = bounds.AddComponent<Collider>();
        // The camera is left enabled but its object is inactive, so it draws nothing until
        // activated.
        menuCamera.CompleteStatueCamera = Camera(cameraObject, "CompleteStatueCamera", 0, 0, 0);
        menuCamera.CompleteStatueCamera.gameObject.SetActive(false);
    }

    private static Cannon Cannon(GameObject parent, string name, float x, float y, float angle)
    {
        Cannon cannon = Add<Cannon>(parent, name, x, y);
        // The cannon is turned about z by the given angle, for example -45 for the start cannon.
        // Its child trigger, named after it plus "Trigger", carries CannonCollider.
        cannon.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        Trigger(Child(cannon.gameObject, name + "Trigger")).gameObject.AddComponent<CannonCollider>();
        return cannon;
    }

    private static GameObject Zone(GameObject parent, string name, float x, float y)
    {
        GameObject zone = Child(parent, name, x, y);
        Trigger(zone);
        return zone;
    }

    private static RunnerSection Section(GameObject parent, string name, float x)
    {
        RunnerSection section = Add<RunnerSection>(parent, name, x);
        // Start sits at the section origin and End 60 units along x.
        section.Start = Child(section.gameObject, "Start").transform;
        section.End = Child(section.gameObject, "End", 60).transform;
        return section;
    }

    private static void BuildGame()
    {
        Root("Gui").AddComponent<Gui2>();
        Root("Input").AddComponent<BBInput>();
        GameObject powerUps = Root("PowerUps");
        powerUps.AddComponent<PowerUpManager>();
        Add<Renderer>(powerUps, "Ability").gameObject.AddComponent<Ability>();

        GameObject cameraObject = Root("Main Camera");
        cameraObject.tag = "MainCamera";
        Cameras.Add(cameraObject.AddComponent<Camera>());
        cameraObject.AddComponent<CameraHorizontalFov>();
        cameraObject.AddComponent<FocusCamera>();
        cameraObject.AddComponent<RunnerCamera>();

        GameObject level = Root("Level");
        // Sections 1 and 3 are both placed at x 0; the scene's section sequence decides their
        // order.
        RunnerSection first = Section(level, "Section1", 0);
        Cannon startCannon = Cannon(first.gameObject, "Cannon1", 0, 0, -45);
        Cannon(first.gameObject, "Cannon2", 25, 0, -30);
        Trigger(Child(first.gameObject, "Obstacle1", 12, 5)).gameObject.AddComponent<Obstacle>();
        GameObject bouncer = Zone(first.gameObject, "Bouncer1", 35, -2);
        bouncer.AddComponent<Bouncer>();
        bouncer.AddComponent<AnimationTrigger>();
        Clips(bouncer, "Bounce");
        GameObject cameraZone = Zone(first.gameObject, "CameraZone", 45, 3);
        cameraZone.AddComponent<CameraTarget>().Priority = 1;
        Trigger(Child(cameraZone, "CameraTrigger1", -5)).gameObject.AddComponent<CameraTrigger>();
        Trigger(Child(cameraZone, "Target", 5, 4));
        Zone(first.gameObject, "Wind1", 50, 5).AddComponent<Wind>();
        Zone(first.gameObject, "Rush1", 20, 6).AddComponent<Rush>();
        Zone(first.gameObject, "BouncyTutorial", 30, 0).AddComponent<BouncyInGameTutorial>();
        Zone(first.gameObject, "DrillTutorial", 40, 0).AddComponent<HotHeadInGameTutorial>();
        Zone(level, "Boundary", 0, -25).AddComponent<Boundary>();

        // The curves sit far below the level at y -1000: Curve0 at x 0 and Curve1 at x 100. The
        // middle point P1 is at y 3 - 6c, which is 3 for Curve0 and -3 for Curve1.
        GameObject curves = Child(level, "Curves", 0, -1000);
        for (int c = 0; c < 2; c++)
        {
            CameraPathBezier curve = Add<CameraPathBezier>(curves, "Curve" + c, 100 * c);
            curve.controlPoints = new[]
            {
                Add<CameraPathBezierControlPoint>(curve.gameObject, "P0"),
                Add<CameraPathBezierControlPoint>(curve.gameObject, "P1", 10, 3 - 6 * c),
                Add<CameraPathBezierControlPoint>(curve.gameObject, "P2", 20, 0)
            };
        }
        // Section2 is made with Add rather than Section, so it has no Start or End child. Its
        // CameraPathBezier also becomes scene.Path.
        RunnerSection second = Add<RunnerSection>(level, "Section2");
        BezierGenerator generator = second.gameObject.AddComponent<BezierGenerator>();
        generator.Curves = curves;
        generator.Distance = 60;
        generator.TextureDistance = 15;
        CameraPathBezier path = second.gameObject.AddComponent<CameraPathBezier>();
        second.gameObject.AddComponent<Renderer>();
        second.gameObject.AddComponent<BezierMesh>();

        RunnerSection last = Section(level, "Section3", 0);
        Cannon endCannon = Cannon(last.gameObject, "EndCannon", 30, 0, -60);
        Clips(endCannon.gameObject, "SuperFire");
        RunnerEndCannon end = endCannon.gameObject.AddComponent<RunnerEndCannon>();
        Add<Renderer>(last.gameObject, "Award", 50, 8).gameObject.AddComponent<RunnerLevelEndAward>();
        Boss boss = Add<Boss>(last.gameObject, "Boss", 15, 10);
        BossAss spot = Add<BossAss>(boss.gameObject, "WeakSpot", 0, -2);
        spot.gameObject.AddComponent<Renderer>();
        Trigger(spot.gameObject);
        boss.WeakSpots = new[] { spot };
        Add<Renderer>(last.gameObject, "Sign", 5, 4).gameObject.AddComponent<Billboard>();

        // Only level index 0 gets the start animation, with its camera object kept inactive and a
        // one-unit camera time.
        if (Runner.NextLoadLevel == 0)
        {
            RunnerGameStartAnimation intro = first.gameObject.AddComponent<RunnerGameStartAnimation>();
            intro.StartAnimation = Clips(Add<Renderer>(first.gameObject, "IntroAnimation", 5, 5).gameObject, "Intro");
            intro.CameraStart = Camera(first.gameObject, "IntroCamera", 5, 5, -10);
            intro.CameraStart.gameObject.SetActive(false);
            intro.CameraTime = 1;
            intro.HideWhileAnimating = new GameObject[0];
        }

        RunnerWall wall = Root("Wall").AddComponent<RunnerWall>();
        // The wall starts 30 units behind the start cannon, as a trigger carrying Obstacle.
        wall.transform.position = new Vector3(-30, 0, 0);
        Trigger(wall.gameObject);
        wall.gameObject.AddComponent<Obstacle>();

        // Only the first scene of the loaded level data gets this three-section sequence and the
        // path.
        RunnerScene scene = RunnerLevels.Load(Runner.NextLoadLevel).Scenes[0];
        scene.SectionSequence = new[]
        {
            new RunnerSectionSequenceItem { Section = first },
            new RunnerSectionSequenceItem { Section = second },
            new RunnerSectionSequenceItem { Section = last }
        };
        scene.Path = path;
        Runner runner = Root("Runner").AddComponent<Runner>();
        runner.Scenes = new[] { scene };
        runner.Wall = wall;
        runner.EndCannon = end;

        GameObject ragdoll = Root("RagdollPrefab");
        // Taking the ragdoll out of roots means it is never switched on, so it stays an inactive
        // template.
        roots.Remove(ragdoll);
        foreach (string part in new[] { "Head", "Body" })
        {
            // Head and Body each get a renderer whose shared material is named "BB", plus a
            // Rigidbody.
            Add<Renderer>(ragdoll, part).sharedMaterial.name = "BB";
            ragdoll.transform.FindChild(part).gameObject.AddComponent<Rigidbody>();
        }

        GameObject heroObject = Root("BulletBoy");
        BulletBoy hero = heroObject.AddComponent<BulletBoy>();
        hero.StartCannon = startCannon;
        hero.RagdollPrefab = ragdoll;
        hero.Gear = Gear(heroObject);
        hero.EndLevelCamera = Camera(heroObject, "EndLevelCamera", 0, 2, -12);
        hero.EndLevelCamera.gameObject.SetActive(false);
        Body(heroObject);
        Add<TrailRenderer>(heroObject, "Trail").time = 0.3f;
        Add<ParticleEmitter>(heroObject, "Sparks");

        // The clone starts 3 units up with the same ragdoll template, its own gear and body, and a
        // Rigidbody on its collider object.
        GameObject cloneObject = Root("BulletBoyClone");
        cloneObject.transform.position = new Vector3(0, 3, 0);
        cloneObject.AddComponent<BulletBoyClone>().RagdollPrefab = ragdoll;
        Gear(cloneObject);
        Body(cloneObject).gameObject.AddComponent<Rigidbody>();
    }

    private static BulletBoyGear Gear(GameObject owner)
    {
        BulletBoyGear gear = owner.AddComponent<BulletBoyGear>();
        // Every gear piece is an empty child; drill and bounce helmets come in two pieces each.
        gear.Helmet = Child(owner, "Helmet");
        gear.DrillHelmet = new[] { Child(owner, "DrillHelmet1"), Child(owner, "DrillHelmet2") };
        gear.BounceHelmet = new[] { Child(owner, "BounceHelmet1"), Child(owner, "BounceHelmet2") };
        gear.BallisticsLaser = Child(owner, "BallisticsLaser");
        return gear;
    }

    /// <summary>
    /// The mesh "BB" with its part "Head", the collider child that hands its touches to the Cannoneer, and
    /// the clips that Cannoneers play.
    /// </summary>
    private static Collider Body(GameObject owner)
    {
        GameObject mesh = Child(owner, "BB");
        mesh.AddComponent<Renderer>();
        // Head sits half a unit above the mesh origin.
        Add<Renderer>(mesh, "Head", 0, 0.5f);
        Collider collider = Trigger(Child(owner, "Collider"));
        collider.gameObject.AddComponent<CannoneerCollider>();
        Clips(owner, "Idle", "Fly", "Fall", "Flip");
        return collider;
    }
}
