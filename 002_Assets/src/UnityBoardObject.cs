/*
 * The non-generic base lets callers read Type, IsMovable and KillsHero without knowing the model
 * type. The generic subclass stores the model passed to Setup and forwards all three properties to
 * it.
 */
using System;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public abstract class UnityBoardObject : MonoBehaviour
{    
    public abstract BoardObjectType Type { get; }
    public abstract bool IsMovable { get; }
    public abstract bool KillsHero { get; }
}

public abstract class UnityBoardObject<TBoardObject> : UnityBoardObject 
    where TBoardObject : ABoxesBoardObject 
{
    public TBoardObject BoardObject { get; protected set; }

    public override bool IsMovable
    {
        get { return BoardObject.IsMovable; }
    }

    public override bool KillsHero
    {
        get { return BoardObject.KillsHero; }
    }

    public override BoardObjectType Type
    {
        get { return BoardObject.Type; }
    }

    /// <summary>
    /// Call this before reading any of the three properties, because each of them dereferences
    /// BoardObject.
    /// </summary>
    public virtual void Setup(TBoardObject boardObject)
    {
        BoardObject = boardObject;
    }
}
