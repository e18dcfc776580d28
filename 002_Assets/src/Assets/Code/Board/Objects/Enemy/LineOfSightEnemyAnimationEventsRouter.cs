/*
 * Passes each public call on to a matching method of the LOSEnemyVision found among this object's
 * children, so callers on this object can switch vision effects and start kill effects.
 */
using UnityEngine;

namespace Assets.Code.Board.Objects.Enemy
{
	public class LineOfSightEnemyAnimationEventsRouter : MonoBehaviour
	{
		private LOSEnemyVision _vision;

		private void Awake()
		{
			// Looked up once here; every forwarding method uses this cached reference and throws
			// if no vision child was found.
			_vision = GetComponentInChildren<LOSEnemyVision>();
		}

		public void JumpKillStartParticles()
		{
			_vision.JumpKillStartParticles();
		}

		public void RangeKillStartParticles()
		{
			_vision.RangeKillStartParticles();
		}

		public void NormalVisionHide()
		{
			_vision.Hide();
		}
		
		public void KillVisionShow()
		{
			_vision.KillVisionShow();
		}
		
		public void KillVisionHide()
		{
			_vision.KillVisionHide();
		}
		
		public void InAirBurstVisionShow()
		{
			_vision.InAirBurstVisionShow();
		}
		
		public void InAirBurstVisionHide()
		{
			_vision.InAirBurstVisionHide();
		}

		public void NormalVisionShow()
		{
			_vision.Show();
		}
	}
}
