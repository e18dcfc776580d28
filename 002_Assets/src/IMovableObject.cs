/*
 * Describes a board object that moves to a tile facing a direction, shrinks away and reports
 * whether it kills the hero.
 */
using System;
using Radiant.Core;
using Radiant.Boxes;

public interface IMovableObject
{
	Boolean KillsHero { get; }
	BoardObjectType Type { get; }
	void MoveToTile(Location location, Direction direction, float moveTime = 0.0f);
	void ShrinkAndDestroy(float startDelay, float duration);
}
