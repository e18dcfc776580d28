using System.Linq;
using Assets.Code.Board.Objects.Enemy;
using Radiant.Boxes;
using UnityEngine;

/// <summary>
/// The board prefabs the level scenes and the level editor share: a tile per TileType and a board object per
/// BoardObjectType, registered in PrefabRegistry with the children, colliders and rigidbodies the scripts and the
/// trigger physics use. Art and sound are blank.
/// </summary>
static class Prefabs
{
    /// <summary>Registers the board prefabs; the host does it once a run, before the first scene loads.</summary>
    public static void RegisterBoardPrefabs()
    {
        using (Engine.PrefabScope())
        {
            foreach (TileType type in Utils.EnumValues<TileType>())
            {
                if (type == TileType.Obstructed)
                {
                    continue;
                }
                // DeathTrapTile is internal to the game assembly, so it is named by type.
                var tile = TilePrefab(type, type == TileType.EdgeTile ? typeof(EdgeTile)
                    : BoxesGameBoard.IsDeathTile(type) ? typeof(Tile).Assembly.GetType("DeathTrapTile")
                    : typeof(Tile));
                PrefabRegistry.Register(type, tile);
            }
            PrefabRegistry.Register(BoardObjectType.PlayerCharacter, Hero());
            PrefabRegistry.Register(BoardObjectType.PlayerTrail, Trail());
            PrefabRegistry.Register(BoardObjectType.MovableBox, Box());
            PrefabRegistry.Register(BoardObjectType.StaticEnemy, StaticEnemy());
            PrefabRegistry.Register(BoardObjectType.LineOfSightEnemy, LineOfSightEnemy());
            PrefabRegistry.Register(BoardObjectType.Victory, Patch());
        }
    }

    /// <summary>A tile: a flat trigger box at y 0 and one inactive look per environment (Setup shows one).</summary>
    private static GameObject TilePrefab(TileType type, System.Type component)
    {
        var go = Build.Go(type.ToString());
        var tile = (Tile)go.AddComponent(component);
        var collider = go.Add<BoxCollider>();
        collider.isTrigger = true;
        collider.center = new Vector3(0, -0.1f, 0);
        collider.size = new Vector3(1, 0.2f, 1);
        tile.OasisTile = Inactive("OasisTile", go);
        tile.ForestTile = Inactive("ForestTile", go);
        if (component == typeof(EdgeTile))
        {
            // A Forest side edge is a wall: its look's own trigger reaches EdgeTile through the rigidbody.
            go.Add<Rigidbody>().isKinematic = true;
            var wall = tile.ForestTile.Add<BoxCollider>();
            wall.isTrigger = true;
            wall.center = new Vector3(0, 0.5f, 0);
            wall.size = new Vector3(1, 1, 1);
        }
        tile.VolcanoTile = Inactive("VolcanoTile", go);
        return go;
    }

    private static GameObject Hero()
    {
        var go = BoardObject("Hero");
        var hero = go.Add<UnityHero>();
        Build.Go("Character", go).Add<Animator>();
        hero.heroAnimationClips = Clips("JumpForward", "JumpBackward", "JumpLeft", "JumpRight",
            "CrashForward", "CrashBackward", "CrashLeft", "CrashRight");
        hero.JumpAudioSource = go.Add<AudioSource>();
        hero.LandAudioSource = go.Add<AudioSource>();
        hero.PickupAudioSource = go.Add<AudioSource>();
        hero.PushAudioSource = go.Add<AudioSource>();
        hero.ShockWaveParticles = Particles("ShockWaveParticles", go);
        hero.DisintegrateParticles = Particles("DisintegrateParticles", go);
        hero.FlashParticles = Particles("FlashParticles", go);
        hero.VictoryParticles = Particles("VictoryParticles", go);
        return go;
    }

    private static GameObject Trail()
    {
        var go = Build.Go("HeroTrail");
        var trail = go.Add<HeroTrail>();
        trail.ColoredTileTrail = Inactive("ColoredTileTrail", go);
        trail.WhiteTileTrail = Inactive("WhiteTileTrail", go);
        return go;
    }

    private static GameObject Box()
    {
        var go = BoardObject("MovableBox");
        var box = go.Add<UnityMovableBox>();
        var mesh = Build.Go("Box", go);
        mesh.Add<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        box.EnvironmentTextures = Utils.EnumValues<EnvironmentType>()
            .Select(e => new UnityMovableBox.EnvironmentTexture { Environment = e })
            .ToArray();
        return go;
    }

    private static GameObject StaticEnemy()
    {
        var go = BoardObject("StaticEnemy");
        var enemy = go.Add<UnityStaticEnemy>();
        Build.Go("Character", go).Add<Animator>();
        enemy.animationClips = Clips("KickedForward", "KickedBackward", "KickedLeft", "KickedRight", "Kill");
        enemy.BreathAudioSource = go.Add<AudioSource>();
        enemy.PushedAudioSource = go.Add<AudioSource>();
        enemy.KillAudioSource = go.Add<AudioSource>();
        enemy.LandingKillParticles = Particles("LandingKillParticles", go);
        return go;
    }

    /// <summary>
    /// The enemy faces -z (Down) unrotated; its vision is scaled along z by the vision length, and the trigger box of
    /// StaticEffect reaches over the tiles in front. The vision is under the animated Character, whose router passes
    /// the kill clips' events on to it.
    /// </summary>
    private static GameObject LineOfSightEnemy()
    {
        var go = BoardObject("LineOfSightEnemy");
        var enemy = go.Add<UnityLineOfSightEnemy>();
        var character = Build.Go("Character", go);
        character.Add<Animator>();
        character.Add<LineOfSightEnemyAnimationEventsRouter>();
        enemy.animationClips = Clips("MoveForward", "MoveBackward", "MoveLeft", "MoveRight", "JumpKill", "RangedKill");
        ClipEvents.Add(character, enemy.animationClips[4], "JumpKill", false, (0.1f, "NormalVisionHide"),
            (0.3f, "InAirBurstVisionShow"), (0.5f, "InAirBurstVisionHide"), (0.5f, "JumpKillStartParticles"),
            (0.9f, "NormalVisionShow"));
        ClipEvents.Add(character, enemy.animationClips[5], "RangedKill", false, (0.1f, "KillVisionShow"),
            (0.3f, "RangeKillStartParticles"), (0.8f, "KillVisionHide"));
        enemy.LaserAudioSource = go.Add<AudioSource>();
        enemy.PushedAudioSource = go.Add<AudioSource>();
        enemy.KillAudioSource = go.Add<AudioSource>();

        var vision = Build.Go("LOSEnemyVision", character);
        vision.Add<LOSEnemyVision>();
        vision.Add<Rigidbody>().isKinematic = true;
        var eye = Build.Go("LOS_EyeEffect", vision);
        var staticEffect = Build.Go("StaticEffect", eye);
        var sight = staticEffect.Add<BoxCollider>();
        sight.isTrigger = true;
        sight.center = new Vector3(0, 0.4f, -0.65f);
        sight.size = new Vector3(0.3f, 0.3f, 0.7f);
        Build.Go("KillEffect", eye);
        return go;
    }

    private static GameObject Patch()
    {
        var go = Build.Go("BalloonPatch");
        go.Add<BalloonPatch>();
        Inactive("Patch", go).Add<Animator>();
        Inactive("Clock", go).Add<Animator>();
        return go;
    }

    /// <summary>A movable board object: a solid box standing on the tile, with a kinematic rigidbody.</summary>
    private static GameObject BoardObject(string name)
    {
        var go = Build.Go(name);
        var collider = go.Add<BoxCollider>();
        collider.center = new Vector3(0, 0.4f, 0);
        collider.size = new Vector3(0.5f, 0.8f, 0.5f);
        go.Add<Rigidbody>().isKinematic = true;
        return go;
    }

    private static GameObject Inactive(string name, GameObject parent)
    {
        var go = Build.Go(name, parent);
        go.SetActive(false);
        return go;
    }

    private static ParticleSystem Particles(string name, GameObject parent)
    {
        return Inactive(name, parent).Add<ParticleSystem>();
    }

    private static AnimationClip[] Clips(params string[] names)
    {
        return names.Select(n => new AnimationClip { name = n }).ToArray();
    }
}
