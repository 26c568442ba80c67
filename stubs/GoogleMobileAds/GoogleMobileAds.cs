// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: BannerView, InterstitialAd, AdRequest, AdSize, AdPosition; serves blank placeholder ads.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    /// <summary>Ad sizes; the game only asks for the smart banner.</summary>
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        private readonly string m_name;

        private AdSize(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    /// <summary>An ad request: the test devices and keywords gathered by its Builder.</summary>
    public class AdRequest
    {
        private readonly List<string> m_test_devices;
        private readonly List<string> m_keywords;

        private AdRequest(List<string> test_devices, List<string> keywords)
        {
            m_test_devices = test_devices;
            m_keywords = keywords;
        }

        public override string ToString()
        {
            return string.Format("keywords [{0}], test devices [{1}]",
                string.Join(", ", m_keywords), string.Join(", ", m_test_devices));
        }

        public class Builder
        {
            private readonly List<string> m_test_devices = new List<string>();
            private readonly List<string> m_keywords = new List<string>();

            public Builder AddTestDevice(string device_id)
            {
                m_test_devices.Add(device_id);
                return this;
            }

            public Builder AddKeyword(string keyword)
            {
                m_keywords.Add(keyword);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(m_test_devices), new List<string>(m_keywords));
            }
        }
    }

    /// <summary>
    /// What a banner view and an interstitial share: LoadAd reports AdLoaded, or AdFailedToLoad
    /// when the kind's NoFill switch is set, at the start of the next frame (EngineHost.Post), so a
    /// reload-on-failure loop never recurses.
    /// </summary>
    public abstract class PlaceholderAd
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        /// <summary>
        /// AdClosing and AdLeftApplication are never raised by this stub; the real plugin raises
        /// them as an ad closes or the user leaves the app through it.
        /// </summary>
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        protected readonly string m_ad_unit_id;
        protected bool m_loaded;
        protected bool m_destroyed;

        protected PlaceholderAd(string ad_unit_id)
        {
            m_ad_unit_id = ad_unit_id;
        }

        protected abstract string Kind { get; }
        protected abstract bool NoFillSet { get; }

        public void LoadAd(AdRequest request)
        {
            // The NoFill switch is read when LoadAd is called, not when the posted result runs, so
            // changing it afterwards does not change this load's outcome.
            bool no_fill = NoFillSet;
            UnityEngine.Debug.Log(string.Format("Admob: loading {0} for ad unit {1} ({2})", Kind, m_ad_unit_id, request));
            UnityEngine.EngineHost.Post(delegate {
                if (m_destroyed)
                {
                    return;
                }
                m_loaded = !no_fill;
                UnityEngine.Debug.Log(string.Format("Admob: {0} for ad unit {1} {2}", Kind, m_ad_unit_id, no_fill ? "failed to load: No fill" : "loaded (placeholder)"));
                if (no_fill && AdFailedToLoad != null)
                {
                    AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                }
                if (!no_fill && AdLoaded != null)
                {
                    AdLoaded(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>The placeholder is shown and closed at once: AdOpened then AdClosed.</summary>
        protected void OpenAndClose()
        {
            if (AdOpened != null)
            {
                AdOpened(this, EventArgs.Empty);
            }
            if (AdClosed != null)
            {
                AdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            // A load already posted sees this flag and raises nothing; unlike the real plugin,
            // there is no native ad here to release.
            m_destroyed = true;
            m_loaded = false;
            UnityEngine.Debug.Log(string.Format("Admob: destroyed {0} for ad unit {1}", Kind, m_ad_unit_id));
        }
    }

    public class BannerView : PlaceholderAd
    {
        /// <summary>Test switch: when true, banner loads fail with "No fill".</summary>
        public static bool NoFill;

        private readonly AdSize m_size;
        private readonly AdPosition m_position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId)
        {
            m_size = adSize;
            m_position = position;
            UnityEngine.Debug.Log(string.Format("Admob: created {0} banner view for ad unit {1} at the {2}", m_size, m_ad_unit_id, m_position));
        }

        protected override string Kind { get { return "banner"; } }
        protected override bool NoFillSet { get { return NoFill; } }


        /// <summary>
        /// Show and Hide only log in this stub; no banner is drawn or removed on screen, unlike the
        /// real plugin.
        /// </summary>
        public void Show()
        {
            UnityEngine.Debug.Log(m_loaded
                ? string.Format("Admob: showing placeholder banner ({0}) at the {1}", m_size, m_position)
                : string.Format("Admob: showing empty banner view at the {0} (no ad loaded)", m_position));
        }

        public void Hide()
        {
            UnityEngine.Debug.Log(string.Format("Admob: hiding banner for ad unit {0}", m_ad_unit_id));
        }
    }

    /// <summary>An interstitial: Show on a loaded ad shows and closes the placeholder; each loaded ad shows once.</summary>
    public class InterstitialAd : PlaceholderAd
    {
        /// <summary>Test switch: when true, interstitial loads fail with "No fill".</summary>
        public static bool NoFill;

        public InterstitialAd(string adUnitId) : base(adUnitId)
        {
            UnityEngine.Debug.Log(string.Format("Admob: created interstitial for ad unit {0}", m_ad_unit_id));
        }

        protected override string Kind { get { return "interstitial"; } }
        protected override bool NoFillSet { get { return NoFill; } }


        public bool IsLoaded()
        {
            return m_loaded && !m_destroyed;
        }

        public void Show()
        {
            if (!IsLoaded())
            {
                UnityEngine.Debug.Log(string.Format("Admob: interstitial for ad unit {0} is not loaded; nothing shown", m_ad_unit_id));
                return;
            }
            m_loaded = false;
            UnityEngine.Debug.Log(string.Format("Admob: showing placeholder interstitial for ad unit {0}, then closing it", m_ad_unit_id));
            OpenAndClose();
        }
    }
}
