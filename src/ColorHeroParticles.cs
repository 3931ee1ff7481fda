/*
 * Recolours a set of particle systems while keeping each system's own start alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorHeroParticles : MonoBehaviour
{

	public List<ParticleSystem> Particles;

	public void SetParticleColor(Color setColor)
	{
		foreach (ParticleSystem ps in Particles)
		{
			var main = ps.main;
			// Only RGB comes from the argument; the alpha is copied from each system in turn.
			setColor.a = main.startColor.color.a;
			main.startColor = new ParticleSystem.MinMaxGradient(setColor);
		}

	}
}
