using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Radiant.Boxes;

/// <summary>
/// Shows the token spawners of the toolbox that the level allows and sets how many tokens each may spawn.
/// </summary>
public class ToolBoxManager : MonoBehaviour 
{
	public IEnumerable<ATokenSpawner> TokenSpawners {get; private set;}

	internal void Setup(Dictionary<Radiant.Boxes.Action.ActionType, int> toolboxInfo)
	{
		TokenSpawners = GetComponentsInChildren<ATokenSpawner>(true);

		foreach (var spawner in TokenSpawners)
		{
			// Block types missing from toolboxInfo have their spawner hidden. Found spawners
			// include inactive ones, so spawners can be shown again on later setups.
			var spawnerExists = toolboxInfo.ContainsKey(spawner.TokenType);
			spawner.gameObject.SetActive(spawnerExists);

			if (spawnerExists)
				spawner.SetMaxSpawnCounter(toolboxInfo[spawner.TokenType]);

		}
	}
}
