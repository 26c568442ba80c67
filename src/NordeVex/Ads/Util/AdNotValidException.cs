/*
 * Exception thrown by IInterstitialAd.enforceValidity in debug builds when an ad is used after it
 * stops being valid, such as after destroy.
 */
using System;

namespace NordeVex.Ads.Util
{
    public class AdNotValidException : Exception
    {
        public AdNotValidException()
        { }
        public AdNotValidException(string message) : base(message)
        { }
        public AdNotValidException(string message, System.Exception inner) : base(message, inner) 
        { }
    }
}
