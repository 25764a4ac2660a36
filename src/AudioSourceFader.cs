using UnityEngine;

/// <summary>
/// Fades an AudioSource between silence and the volume it had when this fader was built.
/// </summary>
public class AudioSourceFader 
{
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	AudioSource 		audioSource;
	float				volumeAtStart;

	float 				fadeIn_seconds = 0.5f;
	float 				fadeOut_seconds = 0.5f;
	float 				volumePercent;

	bool 				isPlaying;
	bool				resetClipOnStop;

	StartStopDelegate	startStopDelegate;
	float 				lastRenderUpdateCalled;

	public delegate void StartStopDelegate( bool state );

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public AudioSourceFader( AudioSource audioSource, float fadeIn_sec, float fadeOut_sec, StartStopDelegate startStopDelegate = null, bool resetClipOnStop = false )
	{
		this.audioSource		= audioSource;
		// The source's volume when the fader was built becomes the 100% level. Volumes set on the
		// source later are overwritten.
		this.volumeAtStart		= audioSource.volume;
		this.fadeIn_seconds 	= fadeIn_sec;
		this.fadeOut_seconds 	= fadeOut_sec;
		this.startStopDelegate	= startStopDelegate;

		this.isPlaying			= audioSource.isPlaying;
		this.resetClipOnStop	= resetClipOnStop;
	}
	
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public void renderUpdate( bool state, bool enableSound = true, bool forceSnap = false )
	{
		// Skip if exit is called; avoids a lot of edge case errors:
		if ( GameRoot.ExitToMainMenuCalled )
		{
			return;
		}

		// Playing:
		if ( state )
		{
			if ( !isPlaying ) 
			{ 
				if ( enableSound )
				{
					audioSource.Play();
				}
				
				isPlaying = true;

				// Handle start/stop callback:
				startStopDelegate?.Invoke( true );
			}

			// For example, with a 0.5 s fade-in at 60 fps, each frame adds about 0.033 and the
			// full volume is reached in 30 frames.
			if ( volumePercent <= 1.0f ) 
			{
				volumePercent += forceSnap ? 1.0f : ( Time.deltaTime / fadeIn_seconds );
				volumePercent = Mathf.Min( volumePercent, 1.0f );
				audioSource.volume = Mathf.Lerp( 0.0f, volumeAtStart, volumePercent ); 
			}
		}
		// Not playing:
		else
		{
			// Check if already fully 0% faded out; if so, stop the audiosource if it's playing; turn off the fade-update
			if ( volumePercent <= 0.0f  )
			{
				// Update state:
				if ( isPlaying )
				{
					if ( enableSound )
					{
						if ( !resetClipOnStop )
						{
							audioSource.Pause();
						}
						else
						{
							audioSource.Stop();
						}
					}
					
					isPlaying = false;
					
					// Handle start/stop callback:
					startStopDelegate?.Invoke( false );
				}
			}
			else
			{
				volumePercent -= forceSnap ? 1.0f : ( Time.deltaTime / fadeOut_seconds );
				volumePercent = Mathf.Max( volumePercent, 0.0f );
				audioSource.volume = Mathf.Lerp( 0.0f, volumeAtStart, volumePercent ); 
			}
		}
	}

	public void renderUpdate( float targetVolume )
	{
		// Skip if exit is called; avoids a lot of edge case errors:
		if ( GameRoot.ExitToMainMenuCalled )
		{
			return;
		}

		targetVolume = Mathf.Clamp01( targetVolume );

		// Fade towards targetVolume:
		if ( !Mathf.Approximately( targetVolume, volumePercent ) )
		{
			// Check if AudioSource needs to be started:
			if ( !isPlaying && targetVolume > 0.0f )
			{
				audioSource.Play();
				isPlaying = true;
			}

			// Tick towards target volume:
			float change = Mathf.Min( Mathf.Abs( targetVolume - volumePercent ), 0.5f * ( Time.unscaledTime - lastRenderUpdateCalled ) );
			if ( targetVolume > volumePercent )
			{
				volumePercent += change;
			}
			else
			{
				volumePercent -= change;
			}

			// Apply change:
			audioSource.volume = Mathf.Lerp( 0.0f, volumeAtStart, volumePercent ); 

			// Stop if near 0%:
			if ( isPlaying && Mathf.Approximately( volumePercent, 0.0f ) )
			{
				if ( !resetClipOnStop )
				{
					audioSource.Pause();
				}
				else
				{
					audioSource.Stop();
				}

				isPlaying = false;
			}
		}
		lastRenderUpdateCalled = Time.unscaledTime;
	}
}
