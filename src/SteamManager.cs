using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API the first time anything asks for it, runs its callbacks every frame and
/// shuts it down with the application. It creates its own object and keeps it across scenes.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;
	private bool m_initialized;

	public static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return s_instance;
		}
	}

	public static bool Initialized { get { return Instance.m_initialized; } }

	public static bool SteamAPIFailedToInitialize { get { return !Initialized; } }

	public ModItemState GetModItemStatus(ulong modId)
	{
		return new ModItemState((EItemState)SteamUGC.GetItemState(new PublishedFileId_t(modId)));
	}

	private void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		m_initialized = SteamAPI.Init();
		if (!m_initialized)
		{
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
		}
	}

	private void Update()
	{
		if (m_initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	private void OnDestroy()
	{
		if (s_instance != this)
		{
			return;
		}
		s_instance = null;
		if (m_initialized)
		{
			SteamAPI.Shutdown();
		}
	}
}
