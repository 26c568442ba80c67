using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NordeVex.Util;
/// <summary>
/// Crude version of pager to be used for banners that don't want to use the
/// pager functionality
/// </summary>
public class CrossAppPromo : MonoBehaviour 
{
    // KEYS
    private const string LAST_VIEW_KEY = "LastPromoView";
    // Event delegates
    public delegate void OnPromoFinished();
    // Serialized variables
    public Transform m_close_button;
    public Transform m_background;
    public Camera m_camera;
    // Private variables
    private string          m_store_url;
    private Image           m_image;
    private Image           m_close;
    private Image           m_bg;
    // Event handlers
    public static event OnPromoFinished     promo_finished;
    // Set the last promo date
    public static long LastPromo
    {
        set{
            // Stored as a string because PlayerPrefs has no 64-bit integer slot; the value is Unix
            // seconds as produced by ToUnixTime.
            PlayerPrefs.SetString(LAST_VIEW_KEY, value.ToString());
        }
        get{
            // Defaults to "0" when never set, so a first run reads as zero; DockyardAdSettings
            // treats zero as "never shown".
            return long.Parse(PlayerPrefs.GetString(LAST_VIEW_KEY, "0"));
        }
    }
    /// <summary>
    /// Wake the promo up for action
    /// </summary>
    void Awake()
    {
        m_image = this.GetComponent<Image>();
        m_close = this.m_close_button.GetComponent<Image>();
        m_bg = this.m_background.GetComponent<Image>();
        // Everything starts hidden so nothing flashes on screen before the images have downloaded.
        this.m_image.enabled = false;
        this.m_close.enabled = false;
        this.m_bg.enabled = false;
    }
	/// <summary>
	/// Update the promo
	/// </summary>
	void Update () 
    {
        // Null means no touch this frame; only the first touch is tested against 2D colliders.
        RaycastHit2D? hit = null;
        if(Input.touchCount > 0)
        {
            // A zero direction turns the raycast into a point test at the touch position, hitting
            // whichever collider lies under the finger.
            hit = Physics2D.Raycast(Input.touches[0].position, Vector2.zero);
        }
        if(hit != null && hit.HasValue)
        {
            if(hit.Value.transform == this.transform)
            {
                this.showStoreListing();
                // Returns early because showStoreListing already disables the promo, so the close
                // check is not needed.
                return;
            }
        }
        if(hit != null && hit.HasValue)
        {
            if(hit.Value.transform == this.m_close_button)
            {
                this.disable();
            }
        }
	}
    /// <summary>
    /// Get a time value from the date
    /// </summary>
    /// <param name="date">The DateTime value used to convert to unix time</param>
    /// <returns></returns>
    public static long ToUnixTime(DateTime date)
     {
         // The epoch is UTC, so a caller should pass a UTC DateTime or the result is shifted by
         // the local offset.
         DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
         // Fractional seconds are rounded to the nearest whole second, e.g. 1.6 s after the epoch
         // gives 2.
         return Convert.ToInt64((date - epoch).TotalSeconds);
     }
    /// <summary>
    /// Show the promo with the given params
    /// </summary>
    /// <param name="image_url">The link to the image thats loaded for the promo banner</param>
    /// <param name="exit_icon_url">The link to the image thats loaded for the close or exit icon</param>
    public void showPromo(string image_url, string exit_icon_url, string store_url, long time)
    {
        // Kept for the tap handler; the coroutine overload below takes the remaining arguments.
        m_store_url = store_url;
        this.StartCoroutine(showPromo(image_url, exit_icon_url, time));
    }
    private IEnumerator showPromo(string image_url, string exit_icon_url, long time)
    {
        WWW ad_image = new WWW(image_url);
        // Downloads run one after the other: the banner first, then the optional close icon.
        yield return ad_image;
        WWW exit_icon = null;
        if(exit_icon_url != null)
        {
            exit_icon = new WWW(exit_icon_url);
            yield return exit_icon;
        }
        BoxCollider2D coll = this.GetComponent<BoxCollider2D>();
        BoxCollider2D close_collider = this.m_close.GetComponent<BoxCollider2D>();
		if(String.IsNullOrEmpty(ad_image.error)) 
        {
            // Any missing piece hides the promo and still raises promo_finished through disable.
            if(ad_image.texture == null || m_image == null || coll == null)
            {
                this.disable();
                yield break;
            }
            this.m_image.sprite = Sprite.Create(ad_image.texture, new Rect(0,0, ad_image.texture.width, ad_image.texture.height), Vector2.one / 2f);
            // The banner is shown at its texture's pixel size, and the tap collider is sized to
            // match.
            this.m_image.rectTransform.sizeDelta = new Vector2(ad_image.texture.width, ad_image.texture.height);
            coll.size = this.m_image.rectTransform.sizeDelta;
            if(exit_icon != null && 
               String.IsNullOrEmpty(exit_icon.error) &&
               exit_icon.texture != null)
            {
                this.m_close.sprite = Sprite.Create(exit_icon.texture, new Rect(0,0, exit_icon.texture.width, exit_icon.texture.height), Vector2.one / 2f);
                this.m_close.rectTransform.sizeDelta = new Vector2(m_close.sprite.texture.width, m_close.sprite.texture.height);
            }
            // The close collider is twice the icon's width and height so the small icon is easier
            // to hit; when the icon download fails the sprite already on m_close is used.
            close_collider.size = new Vector2(m_close.sprite.texture.width * 2, m_close.sprite.texture.height * 2);
            this.m_image.enabled = true;
            coll.enabled = true;
            this.m_close.enabled = true;
            close_collider.enabled = true;
            this.m_bg.enabled = true;
            // The time is recorded only once the banner is actually visible, and it is sent back
            // to the server on the next launch.
            LastPromo = time;
            // Pausing time and audio holds the game behind the promo; disable restores both.
            Time.timeScale = 0f;
            AudioListener.pause = true;
            yield break;
		}
		else
		{
            this.m_image.enabled = false;
            coll.enabled = false;
            this.m_close.enabled = false;
            close_collider.enabled = false;
            this.m_bg.enabled = false;
            this.disable();
		}
	}
    public void showStoreListing()
    {
        DockyardUtils.showStoreListing(this.m_store_url);
        this.disable();
    }
    public void disable()
    {
        // Every exit path ends here, so game time and audio always resume and listeners always
        // learn the promo is finished.
        this.gameObject.SetActive(false);
        this.m_bg.gameObject.SetActive(false);
        AudioListener.pause = false;
        Time.timeScale = 1f;
        if(promo_finished != null)
        {
            promo_finished();
        }
    }
}
