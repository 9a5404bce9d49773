/*
 * Fires a one-off burst on every configured particle system, emitting each entry's own particle
 * count.
 */
using UnityEngine;
using System;

public class partsysPlayer : MonoBehaviour
{
	public parSysSettings[] particleSystems;
	
	public void playEffect() {
		for (int i = particleSystems.Length, scanAn = 0; scanAn < i; scanAn++) {
			// Emit adds the particles at once, whether or not the system is playing.
			particleSystems[scanAn].partSys.Emit( particleSystems[scanAn].particleCountToEmit );
		}
	}
	
	[System.Serializable]
	public struct parSysSettings {
		public int particleCountToEmit;
		public ParticleSystem partSys;
		
		public parSysSettings( int particleCountToEmit, ParticleSystem partSys ) {
			this.particleCountToEmit = particleCountToEmit;
			this.partSys = partSys;
		}
	}
}
