/*
 * Keeps a static pool of token instances, each parented to the code canvas's parent and starting
 * inactive. GetToken hands out the first inactive token of the requested type and creates one only
 * when none is free, so callers must activate what they receive. SetupPool creates tokens ahead of
 * time for a toolbox layout. Prefabs come from the scene instance held in s_instance, so that
 * instance must have run Awake before any token is created. OnDestroy empties the static lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using System.Linq;

public class TokenPoolManager : MonoBehaviour
{
    static TokenPoolManager s_instance;

    public static TokenPoolManager Instance {
        get { return s_instance; }
    }

    public TwoBranchToken TwoBranchTokenPrefab;
    public SimpleToken 	  SimpleTokenPrefab;
    public OnStartToken   OnStartTokenPrefab;

    /// <summary>
    /// Fallback counts that SetupPool uses when the toolbox layout holds a negative count.
    /// </summary>
    private static readonly Dictionary<ActionType, int> _defaultTokensInPool = new Dictionary<ActionType, int>
    {
        {ActionType.MoveNorth, 2},
        {ActionType.MoveWest, 2},
        {ActionType.MoveSouth, 2},
        {ActionType.If, 2}
    };

    void Awake ()
    {
        s_instance = this;
    }

    void OnDestroy ()
    {
        s_instance = null;
        _allTokens.Clear();
        _allPlacements.Clear();
    }

    private static List<AToken> _allTokens = new List<AToken>();
    private static List<IPlacement> _allPlacements = new List<IPlacement>();
    public static IEnumerable<IPlacement> AllPlacements {
        get { return _allPlacements; }
    }
    public static IEnumerable<AToken> AllTokens {
        get { return _allTokens; }
    }


    public static float TimeStampForLastTokenMovement {
        get; set;
    }

    public static T GetToken<T> (ActionType tokenType) where T : AToken
    {
        // A token counts as free while it is inactive. The cast returns null if the token found is
        // not a T.
        AToken token = _allTokens.FirstOrDefault (t => !t.IsActive () && t.TokenType == tokenType);
        if (token == null) {
            token = GetNewToken (tokenType);
        }
        return token as T;
    }

    private static AToken GetNewToken (ActionType tokenType)
    {
        AToken token = Instantiate(tokenType);

        _allTokens.Add (token);
        // Placements are registered once, at creation, so reusing a token adds no duplicates.
        _allPlacements.AddRange (token.Placements);
        token.Setup (tokenType, TokenInteractionType.Normal);
        token.rectTransform.SetParent (UIController.CodeCanvas.parent);
        token.gameObject.SetActive (false);
        return token;
    }


    private static AToken Instantiate(ActionType tokenType)
    {
        return Instantiate(GetPrefabForTokenType(tokenType));
    }

    public static AToken GetPrefabForTokenType(ActionType tokenType)
    {
        switch (tokenType) {
            case ActionType.MoveEast:
            case ActionType.MoveNorth:
            case ActionType.MoveSouth:
            case ActionType.MoveWest:
                return s_instance.SimpleTokenPrefab;
            case ActionType.If:
            case ActionType.RepeatUntil:
                return s_instance.TwoBranchTokenPrefab;
            case ActionType.OnStart:
                return s_instance.OnStartTokenPrefab;
            default:
                return null;
        }
    }

    internal static void SetupPool(Dictionary<ActionType, int> toolBoxSetup)
    {
        var pool = _defaultTokensInPool;
        // Example: {MoveNorth: -1, If: 3} switches to the defaults but still only for the keys
        // given, so two MoveNorth and two If tokens are made. An empty layout makes none.
        if(toolBoxSetup.All(i => i.Value >= 0))
        {
            pool = toolBoxSetup;
        }

        foreach(var tokenToInstantiate in pool)
        {
            if(toolBoxSetup.ContainsKey(tokenToInstantiate.Key))
            {
                for(var instanceCount = 0; instanceCount < tokenToInstantiate.Value; instanceCount++)
                {
                    GetNewToken(tokenToInstantiate.Key);
                }
            }
        }
    }
}
