/*
 * Groups walking, running, jump, landing and autoclimb clips, each in a mono and a stereo set,
 * under one identifier. Equality compares references, while the hash code comes from the
 * identifier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewMovementSoundPack", menuName = "FOUNDRY/MovementSoundPack")]
public class MovementSoundPack : ScriptableObject
{
	public string identifier;

	public AudioClip[] walkingClips_mono = new AudioClip[0];

	public AudioClip[] walkingClips_stereo = new AudioClip[0];

	public AudioClip[] runningClips_mono = new AudioClip[0];

	public AudioClip[] runningClips_stereo = new AudioClip[0];

	public AudioClip[] jumpClips_jump_mono = new AudioClip[0];

	public AudioClip[] jumpClips_jump_stereo = new AudioClip[0];

	public AudioClip[] jumpClips_land_mono = new AudioClip[0];

	public AudioClip[] jumpClips_land_stereo = new AudioClip[0];

	public AudioClip[] jumpClips_autoclimb_mono = new AudioClip[0];

	public AudioClip[] jumpClips_autoclimb_stereo = new AudioClip[0];

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64(identifier);
	}

	/// <summary>
	/// Casting to object gives a plain reference comparison. It skips UnityEngine.Object's
	/// overloaded equality and does not call this operator again.
	/// </summary>
	public static bool operator ==(MovementSoundPack i1, MovementSoundPack i2)
	{
		return (object)i1 == i2;
	}

	public static bool operator !=(MovementSoundPack i1, MovementSoundPack i2)
	{
		return !(i1 == i2);
	}

	public bool Equals(MovementSoundPack other)
	{
		return (object)this == other;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as MovementSoundPack);
	}

	/// <summary>
	/// Truncates the 64-bit identifier hash to an int. Instances that are equal are the same
	/// object, so they share this value.
	/// </summary>
	public override int GetHashCode()
	{
		return (int)generateStringHash(identifier);
	}
}
