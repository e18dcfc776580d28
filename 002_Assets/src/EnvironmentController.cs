/*
 * One environment object per scene holds the environment type, death sound clips and two small
 * particle pools. It exposes them through static methods so traps and objects can trigger effects
 * without holding a reference. Awake registers the instance and builds the pools, and OnDestroy
 * clears the statics so a later scene starts clean. It also turns screen clicks into raycasts onto
 * interactable world objects and spawns water or lava splashes that depend on the environment.
 */
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class EnvironmentController : MonoBehaviour
{
    /// <summary>
    /// Each pool holds this many particle objects, so at most two effects of one kind can play at
    /// once before one is reused.
    /// </summary>
    private const int PARTICLES_ARRAY_SIZE = 2;
    [Tooltip("ENVIRONMENT TYPE"), SerializeField] public EnvironmentType Type;
    public AudioSource DeathSoundAudioSource;
    [Tooltip("HERO DEATH BY FALL"), SerializeField] public AudioClip HeroFall;
    [Tooltip("HERO DEATH BY COLLISION"), SerializeField] public AudioClip HeroCollide;
    [Tooltip("ENEMY DEATH BY FALL"), SerializeField] public AudioClip EnemyFall;
    [Tooltip("ENEMY DEATH BY COLLISION"), SerializeField] public AudioClip EnemyCollide;
    [Tooltip("MOVABLE BOX DEATH BY FALL"), SerializeField] public AudioClip MovableBoxFall;
    [Tooltip("MOVABLE BOX DEATH BY COLLISION"), SerializeField] public AudioClip MovableBoxCollide;

    [Tooltip("HERO DEATH BY FALL EXCEPTION"), SerializeField] public AudioClip HeroFallException;
    [Tooltip("MOVABLE BOX DEATH BY FALL EXCEPTION"), SerializeField] public AudioClip MovableBoxFallException;
    [Tooltip("ENEMY DEATH BY FALL EXCEPTION"), SerializeField] public AudioClip EnemyFallException;

    public DeathTrapParticle FallThroughParticles;
    public DeathTrapParticle CollisionParticles;

    /// <summary>
    /// The statics outlive the scene, so Awake and OnDestroy reset them.
    /// </summary>
    private static EnvironmentController s_instance;
    private static ParticlesPool _fallThroughParticles;
    private static ParticlesPool _collisionParticles;

    /// <summary>
    /// Object currently being killed by a trap; IsDyingObject compares against it.
    /// </summary>
    public static IMovableObject DyingObject = null;
    #region properties
    public static EnvironmentType CurrentEnvironment
    {
        get
        {
            // Reports Oasis when no environment is loaded.
            return s_instance != null ? s_instance.Type : EnvironmentType.Oasis;
        }
    }
    #endregion properties

    private void Awake()
    {
        // The first instance resets the leftover statics and builds pools only for the particle
        // prefabs that are assigned.
        if (s_instance == null)
        {
            s_instance = this;
            _fallThroughParticles = null;
            _collisionParticles = null;
            DyingObject = null;
            if (FallThroughParticles != null)
            {
                _fallThroughParticles = new ParticlesPool(FallThroughParticles, transform);
            }
            if (CollisionParticles != null)
            {
                _collisionParticles = new ParticlesPool(CollisionParticles, transform);
            }
            SoundManager.PlaySong(SoundManager.Song.OASIS);
        }
        else if (s_instance != this)
        {
            // A second environment in the scene logs an error and destroys itself, leaving the
            // first registered.
            Debug.LogError("Two environments in the same scene? Bug!");
            Destroy(gameObject);
            return;
        }
    }

    public static void PlayFallThroughTrapParticles(Vector3 position)
    {
        if (_fallThroughParticles != null)
        {
            // Takes the next pooled object round-robin; with both in use, the older one is
            // restarted at the new position.
            var p = _fallThroughParticles.current;
            p.gameObject.SetActive(true);
            p.PlayParticles(position);
        }
    }

    public static void PlayCollisionTrapParticles(Vector3 position)
    {
        if (_collisionParticles != null)
        {
            var p = _collisionParticles.current;
            p.gameObject.SetActive(true);
            p.PlayParticles(position);
        }
    }

    /// <summary>
    /// Both enemy kinds share the enemy clips, and exception selects the alternate fall clip. Other
    /// object types, or a clip left unassigned, play nothing. The method reads s_instance without a
    /// null check, so an environment must be loaded.
    /// </summary>
    public static void PlayFallThroughTrapSound(BoardObjectType type, bool exception = false)
    {
        AudioClip clip = null;
        switch (type)
        {
            case BoardObjectType.PlayerCharacter:
                if (exception)
                    clip = s_instance.HeroFallException;
                else
                    clip = s_instance.HeroFall;
                break;
            case BoardObjectType.LineOfSightEnemy:
            case BoardObjectType.StaticEnemy:
                if (exception)
                    clip = s_instance.EnemyFallException;
                else
                    clip = s_instance.EnemyFall;
                break;
            case BoardObjectType.MovableBox:
                if (exception)
                    clip = s_instance.MovableBoxFallException;
                else
                    clip = s_instance.MovableBoxFall;
                break;
        }
        if (clip != null)
            s_instance.DeathSoundAudioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Same selection as the fall sound, without the alternate clips.
    /// </summary>
    public static void PlayCollisionTrapSound(BoardObjectType type)
    {
        AudioClip clip = null;
        switch (type)
        {
            case BoardObjectType.PlayerCharacter:
                clip = s_instance.HeroCollide;
                break;
            case BoardObjectType.LineOfSightEnemy:
                clip = s_instance.EnemyCollide;
                break;
            case BoardObjectType.StaticEnemy:
                clip = s_instance.EnemyCollide;
                break;
            case BoardObjectType.MovableBox:
                clip = s_instance.MovableBoxCollide;
                break;
        }
        if (clip != null)
            s_instance.DeathSoundAudioSource.PlayOneShot(clip);
    }



    public static bool IsDyingObject(IMovableObject obj)
    {
        // A null object never counts as dying, even while DyingObject is null.
        return obj != null && DyingObject == obj;
    }

    /// <summary>
    /// Only Oasis (water) and Volcano (lava) have a splash; other environments return null, so no
    /// splash is spawned.
    /// </summary>
    private static GameObject GetInteractionSplashPrefab()
    {
        switch (CurrentEnvironment)
        {
            case EnvironmentType.Oasis:
                return PrefabRegistry.Instantiate(InteractableWorldObjectType.InteractableWaterParticle);
            case EnvironmentType.Volcano:
                return PrefabRegistry.Instantiate(InteractableWorldObjectType.InteractableLavaParticle);
            default:
                return null;
        }
    }

    public static void SpawnFluidParticles(RaycastHit hit)
    {
        var splash = GetInteractionSplashPrefab();
        if (splash != null)
        {
            var splashPosition = hit.point;
            // The splash is set at a fixed height of -0.1, whatever height the ray hit.
            splashPosition.y = -0.1f;
            splash.transform.position = splashPosition;
        }
    }

    public static void ClickInteraction(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Casts from the main camera through the pointer position and takes the nearest collider
        // hit.
        var ray = Camera.main.ScreenPointToRay(eventData.position);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit))
        {
            // The interface is looked for only on the single MonoBehaviour that GetComponent
            // returns for the hit object.
            var interactable = hit.collider.gameObject.GetComponent<MonoBehaviour>() as IInteractableWorldObject;
            if (interactable != null)
            {
                interactable.Interact(hit);
            }
        }
    }

    #region aux classes

    /// <summary>
    /// Fixed ring of pre-instantiated particle objects, parented under the environment and left
    /// inactive until used.
    /// </summary>
    private class ParticlesPool
    {
        private DeathTrapParticle[] _particles = new DeathTrapParticle[PARTICLES_ARRAY_SIZE];
        private int _index;

        public ParticlesPool(DeathTrapParticle particlesPrefab, Transform parent)
        {
            for (int i = 0; i < PARTICLES_ARRAY_SIZE; ++i)
            {
                _particles[i] = Instantiate(particlesPrefab);
                _particles[i].gameObject.SetActive(false);
                _particles[i].transform.SetParent(parent);
            }
            _index = 0;
        }

        public DeathTrapParticle current
        {
            get
            {
                // Wraps before reading, so the index runs 0, 1, 0, 1 and never goes out of range.
                if (_index >= PARTICLES_ARRAY_SIZE)
                {
                    _index = 0;
                }
                return _particles[_index++];
            }
        }
    }

    #endregion aux classes
    /// <summary>
    /// Only the registered instance clears the statics, so a rejected duplicate being destroyed
    /// does not wipe them.
    /// </summary>
    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
            _fallThroughParticles = null;
            _collisionParticles = null;
            DyingObject = null;
        }
    }
}
