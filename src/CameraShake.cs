/*
 * Produces a per-frame camera offset from Perlin noise that fades over a set length: StartShake
 * arms it and DoShake, called each frame, advances it and returns the offset; a progress of -1
 * marks it idle.
 */
using UnityEngine;

/**
 * Generic camera shake functionality.
 */
[System.Serializable]
public class CameraShake
{
	public float m_ShakeVelocity = 7.5f; // time scale of noise.
	public float m_ShakeScale = 0.5f; // scale of offset.
	public AnimationCurve m_Falloff = new AnimationCurve(
		new Keyframe(0 ,1 ),
		new Keyframe(1 ,0 ) );

	/**
	 * Start the camera shake.
	 */
	public void StartShake ( float length , float velocity_modifier = 1.0f , float scale_modifier  = 1.0f )
	{
		// Progress is 0 only between StartShake and the next DoShake, so requests in one frame
		// merge by keeping the largest length, speed and scale; otherwise the new shake replaces
		// the old.
		if ( m_ShakeProgress == 0 )
		{
			m_ShakeLength = Mathf.Max( length , m_ShakeLength );
			m_InternalShakeVelocity = Mathf.Max ( m_InternalShakeVelocity , m_ShakeVelocity * velocity_modifier );
			m_InternalShakeScale = Mathf.Max ( m_InternalShakeScale , m_ShakeScale * scale_modifier );
		}
		else
		{
			m_ShakeLength = length;
			m_InternalShakeVelocity = m_ShakeVelocity * velocity_modifier;
			m_InternalShakeScale = m_ShakeScale * scale_modifier;
		}

		m_ShakeProgress = 0;
	}

	/**
	 * Perform the camera shake.
	  */
	public Vector3 DoShake ()
	{
		if ( ( m_ShakeLength > m_ShakeProgress ) && ( m_ShakeProgress >= 0 ) )
		{
			m_ShakeProgress += Time.deltaTime;
			float time_scale = Time.time * m_InternalShakeVelocity;

			// After adding deltaTime, progress 1 of length 2 evaluates the default curve at 0.5,
			// giving 0.5, so a 0.5 scale becomes 0.25.
			float falloff = m_Falloff.Evaluate ( m_ShakeProgress / m_ShakeLength );
			float scale = m_InternalShakeScale * falloff;

			float xShake = ( Mathf.PerlinNoise ( time_scale , 0 ) - .5f ) * 2f;
			float yShake = ( Mathf.PerlinNoise ( 0 , time_scale ) - .5f ) * 2f;

			return new Vector3(
				xShake,
				yShake,
				0) * scale;
		}
		else
		{
			m_ShakeProgress = -1;
			return Vector3.zero;
		}
	}

	private float m_ShakeLength = -1.0f;
	private float m_ShakeProgress = -1.0f;
	private float m_InternalShakeVelocity = 7.5f;
	private float m_InternalShakeScale = 0.5f;
};
