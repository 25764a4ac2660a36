using UnityEngine;

/// <summary>
/// Static color utility classes.
/// </summary>
public class ColorUtilities
{
	/// <summary>
	/// Tint all renderers with the given tint, called when tints need to be set more than once so we don't leak materials.
	/// Optionally check each one for a FixedFovRenderer.
	/// </summary>
	public static void TintRendererList ( Renderer[] renderers , Color tint , bool check_tag = false , string tag = null , bool tint_optional_fixed_fov_renderer = false )
	{
		// tint units
		if ( renderers != null )
		{
			foreach( Renderer renderer in renderers )
			{
				// Null entries and destroyed renderers are skipped.
				if ( renderer )
				{
					// With check_tag false, every renderer is tinted and tag is ignored.
					if ( ( check_tag == false ) || ( renderer.gameObject.CompareTag ( tag ) ) )
					{
						TintRenderer ( renderer , tint );

						if ( tint_optional_fixed_fov_renderer )
						{
							FixedFovRenderer fixed_fov_renderer = renderer.GetComponent<FixedFovRenderer>();
							
							if ( fixed_fov_renderer )
							{
								fixed_fov_renderer.Tint( tint );
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Tint the given renderer with the given tint.
	/// </summary>
	public static void TintRenderer ( Renderer renderer , Color tint )
	{
		// Renderer.materials gives this renderer its own material instances, so shared materials
		// keep their colour.
		Material [] materials = renderer.materials;
		foreach( Material material in materials )
		{
			if (material)
			{
				// Alpha zero means untinted: keyword off and colour cleared, so a later call can
				// remove an earlier tint.
				if ( tint.a > 0 )
				{
					material.EnableKeyword ( "TINT_MASK" );
					material.SetColor ( "_TintColor" , tint );
				}
				else
				{
					// disable tint
					material.DisableKeyword ( "TINT_MASK" );
					material.SetColor ( "_TintColor" , Color.clear );
				}
			}
		}
	}

	/// <summary>
	/// Tint the given renderer with the given tint.
	/// </summary>
	public static void TintRenderer ( FixedFovRenderer fixed_fov_renderer , Color tint )
	{
		// A null bucket array leaves the renderer untouched.
		FixedFovRenderer.tRenderBucket[] render_buckets = fixed_fov_renderer.GetRenderBuckets();

		if ( render_buckets != null )
		{
			foreach ( FixedFovRenderer.tRenderBucket bucket in render_buckets )
			{
				if ( tint.a > 0 )
				{
					bucket.material.EnableKeyword ( "TINT_MASK" );
					bucket.material.SetColor ( "_TintColor" , tint );
				}
				else
				{
					// disable tint
					bucket.material.DisableKeyword ( "TINT_MASK" );
					bucket.material.SetColor ( "_TintColor" , Color.clear );
				}
			}
		}
	}
};
