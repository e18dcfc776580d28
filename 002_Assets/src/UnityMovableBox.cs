/*
 * Scene view of a pushable box. Each move reparents the box under the target tile and tweens it
 * there with iTween while its rigidbody is kinematic, then restores physics after the move time.
 * When it is pushed into another movable object, the box moves first, and 0.08 s later it pushes
 * that object on. Setup puts the current environment's texture into one material that all boxes
 * share.
 */
using System;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class UnityMovableBox : AMovableObject<MovableBox> {
    public override BoardObjectType Type {
        get { return BoardObjectType.MovableBox; }
    }

    private const float CASCADE_DELAY = 0.08f;
    /// <summary>
    /// Static, so every box shares one material, and each Setup call changes the texture for all of
    /// them.
    /// </summary>
    private static Material _current_material;

    private Coroutine _physicsWait;

    [Serializable]
    public struct EnvironmentTexture {
        public EnvironmentType Environment;
        public Texture Texture;
    }
    public EnvironmentTexture[] EnvironmentTextures;

    protected override void MoveIntoAnotherMovableObject(IMovableObject obj, Location location, Direction direction,
        float time) {
        var prevLocation = GetComponentInParent<Tile>().Location;
        MoveToLocation(location, time);
        // The pushed object moves to the location worked out from this box's previous and new
        // locations, after the cascade delay.
        StartCoroutine(Utils.Wait(CASCADE_DELAY, () => obj.MoveToTile(PushingToLocation(prevLocation, location), direction, time)));
    }

    protected override void MoveIntoDeathTrap(Location location, Direction direction, float time) {
        // The base handling runs before the tween starts.
        base.MoveIntoDeathTrap(location, direction, time);
        MoveToLocation(location, time);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float time) {
        MoveToLocation(location, time);
    }

    private void MoveToLocation(Location location, float time) {
        var rb = GetComponentInChildren<Rigidbody>();
        // Physics is held off during the tween so the rigidbody does not fight iTween, and is
        // re-enabled once the move time has elapsed; an earlier move's wait no longer counts.
        rb.isKinematic = true;
        var targetTile = UnityBoard.AllTiles[location];
        transform.SetParent(targetTile.transform);
        // Any running tween is cancelled so two MoveTo calls do not compete.
        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash("position", targetTile.transform.position, "time", time, "islocal", false, "easetype", iTween.EaseType.easeInOutCubic));
        if (_physicsWait != null)
        {
            StopCoroutine(_physicsWait);
        }
		_physicsWait = StartCoroutine(Utils.Wait(time, () => rb.isKinematic = false));
    }

    public override void Setup(MovableBox boardObject)
    {
        base.Setup(boardObject);

        // First throws if no entry matches the current environment, so each environment used needs
        // a texture.
        var texture =
            EnvironmentTextures.Where(t => t.Environment == EnvironmentController.CurrentEnvironment)
                .Select(t => t.Texture)
                .First();
        var meshRenderer = GetComponentInChildren<MeshRenderer>();

        if (_current_material == null)
        {
            // The material is copied from the first box set up, so later texture changes leave the
            // shared asset alone.
            _current_material = Instantiate(meshRenderer.sharedMaterial);
        }

        _current_material.mainTexture = texture;
        meshRenderer.sharedMaterial = _current_material;
    }
}
