/*
 * Fetches a news item for the menu and shows its text, image and link. Start hides the container
 * and calls GrabNews only when an internet connection is reported. The MessageOfTheDay client
 * answers through a callback with the news, an error and a cache flag. The text is shown at once,
 * while the image is downloaded through SimpleNetworkCache; the container becomes visible only
 * once a texture arrives. OnDestroy stops the image coroutine and clears the client's m_Active
 * flag.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MenuNewsFeed : MonoBehaviour
{
    //======================= Public Member Variables ========================

    public GameObject m_NewsContainer;

    public Image m_NewsImage;

    public UIText m_NewsText;

    //======================= Private Member Variables ========================

    private MessageOfTheDay m_NewsClient;

    private string m_ImageURL;
    private string m_BodyText;
    /// <summary>
    /// Default link used until a news item replaces it; news can set it to null or empty, and
    /// LinkPressed then does nothing.
    /// </summary>
    private string m_LinkURL = "https://news.example/";

    /// <summary>
    /// Image version of the last news item, compared with each new one so an unchanged image is not
    /// downloaded again.
    /// </summary>
    private int m_ImageVersion = 0;

    /// <summary>
    /// Only the most recent image coroutine is kept, so it can be stopped in OnDestroy.
    /// </summary>
    private Coroutine m_GrabImageCoroutine;

    private MessageOfTheDay.eErrorCodes? m_Error;


    //========================= Unity Callback Functions =======================

    public void Start()
    {
        m_NewsContainer.gameObject.SetActive(false);

        if (GlobalStateManager.hasInternetConnection)
        {
            GrabNews();
        }
    }

    /// <summary>
    /// Setting a non-null error also logs it as a warning; setting null clears it without logging.
    /// </summary>
    public MessageOfTheDay.eErrorCodes? Error
    {
        get { return m_Error; }
        set
        {
            m_Error = value;
            if (m_Error != null)
            {
                Debug.LogWarning(m_Error);
            }
        }
    }
    
    
    public void OnDestroy()
    {
        if (m_GrabImageCoroutine!=null)
        {
            StopCoroutine(m_GrabImageCoroutine);
        }

        if( m_NewsClient != null )
            m_NewsClient.m_Active = false;
    }

    //========================= Public functions ==============

    public void GrabNews()
    {
        // The client is created once and reused by later GrabNews calls.
        if (m_NewsClient==null)
        {
            m_NewsClient = new MessageOfTheDay();
        }

        m_NewsClient.GetNews((news, error, fromCache) =>
        {
            if (error != null)
            {
                // On error the text is cleared and hidden; the image and container are left as
                // they were.
                Error = error;
                m_NewsText.setText("");
                m_NewsText.gameObject.SetActive(false);
            }
            else
            {
                var source = fromCache ? "from Cache" : "from Network";

                if (news != null)
                {
                    Debug.Log("News Widget Updated " + source);

                    // An image is fetched when its URL or version differs from the last one, or
                    // when no sprite has been loaded yet, such as after an earlier failed
                    // download.
                    var downloadImage = (m_ImageURL != news?.Image
                            || m_NewsImage.sprite==null
                            || m_ImageVersion != news?.ImageVersion);

                    m_ImageURL = news?.Image;
                    m_ImageVersion = news?.ImageVersion ?? 0;

                    m_BodyText = news?.Text;
                    m_LinkURL = news?.Link;

                    // An empty image URL skips the download, so the container stays hidden.
                    if (!string.IsNullOrEmpty(m_ImageURL) && downloadImage)
                    {
                        GrabImage(fromCache);
                    }

                    if (m_NewsText != null)
                    {
                        var hasTextToDisplay = !string.IsNullOrEmpty(m_BodyText);
                        if (hasTextToDisplay)
                        {
                            m_NewsText.setText(m_BodyText);
                        }
                        // The text object is shown only when there is body text.
                        m_NewsText.gameObject.SetActive(hasTextToDisplay);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to fetch news " + source);
                }
            }
        });
    }

    //==============================
    /// <summary>
    /// Used to open the link requested.
    /// </summary>
    public void LinkPressed()
    {
        if (!string.IsNullOrEmpty(m_LinkURL))
        {
            // Open the URL (implementation of this function is platform dependent)
            Application.OpenURL(m_LinkURL);
        }
    }

    private void GrabImage(bool fromCache)
    {
        // The request gets no URL here; the image URL and version are passed to
        // LoadFromCacheOrDownload together with this request.
        var www = new UnityWebRequest();
        www.downloadHandler = new DownloadHandlerTexture();

        var source = fromCache ? " in Cache" : " on Network";
        Debug.Log("Grabbing newsfeed image from " + m_ImageURL + source);

        m_GrabImageCoroutine = StartCoroutine(SimpleNetworkCache.LoadFromCacheOrDownload(m_ImageURL, m_ImageVersion, www, wr =>
        {
            // A failure is only logged, and the container keeps its current state.
            if (!string.IsNullOrEmpty(wr.error))
            {
                Debug.LogWarning("Failed to fetch news image: " + wr.error, this);
            }
            else
            {
                var myTexture = DownloadHandlerTexture.GetContent(wr);
                if (m_NewsImage != null && myTexture != null)
                {
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner (Vector2.zero).
                    m_NewsImage.sprite = Sprite.Create(myTexture, // The sprite acts a wrapper for our texture
                                                       new Rect(0, 0, myTexture.width, myTexture.height),
                                                       Vector2.zero);
                    m_NewsContainer.gameObject.SetActive(true);
                }
            }
        }));
    }
}
