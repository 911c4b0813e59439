/*
 * Keeps every child particle system sized to the current scene scale. Awake puts each renderer on
 * one sorting layer and order and stores it. LateUpdate then sets start size, gravity and renderer
 * velocity scale to sC.currentSceneScaleFactor times the offsets, and resizes particles that are
 * already alive to match.
 */
using UnityEngine;
using System.Collections.Generic;

public class partRender : MonoBehaviour 
{
	public int layer;
	public string layrName = "Default";
	public float offset = 1f;
	public float offset2 = 1f;
	
	
	private ParticleSystem[] m_System;

	private ParticleSystem.Particle[] m_Particles;

	private List<ParticleSystemRenderer> m_Renders = new List<ParticleSystemRenderer>();
	private ParticleSystemRenderer m_Rend;
	
	int numParticlesAlive;
	int arrayIndex;
	
	int i;
	
	void Awake()
	{
		m_System = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		foreach (var system in m_System)
		{
			m_Rend = system.GetComponent<ParticleSystemRenderer>();
			
			if (m_Rend)
			{
				m_Rend.sortingLayerName = layrName;
				m_Rend.sortingOrder = layer;
				m_Renders.Add(m_Rend);
			}
		}
	}
	
	void LateUpdate ()
	{
		arrayIndex = 0;
		
		foreach (var system in m_System)
		{
			system.startSize = sC.currentSceneScaleFactor * offset;
			system.gravityModifier = sC.currentSceneScaleFactor * offset2;
			
			// Renderers are paired with systems in the order Awake added them.
			m_Renders[arrayIndex++].velocityScale = sC.currentSceneScaleFactor * offset;
			
			m_Particles = new ParticleSystem.Particle[system.maxParticles];
			
			numParticlesAlive = system.GetParticles(m_Particles);
			
			for (i = 0; i < numParticlesAlive; i++)
			{
				// Live particles keep the size they were emitted with, so they are resized too;
				// for example, a scale of 0.5 with offset 2 gives size 1.
				m_Particles[i].size = sC.currentSceneScaleFactor * offset;
			}
			
			system.SetParticles(m_Particles, numParticlesAlive);
		}
	}
}
