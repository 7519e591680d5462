/*
 * Swaps an image control's picture between base, "_hover" and "_click" variants of one asset name
 * as the mouse enters, moves, presses and leaves. Every instance shares one static cache of loaded
 * bitmaps keyed by asset name without extension. A variant with no asset falls back to the base
 * bitmap, and that fallback is cached under the variant's name. Setting ImageName must come before
 * any mouse event, since it loads and caches the base image that the fallback looks up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace BrilaLix.ClientInstaller.Common
{
    class CustomButtonImage : Image
    {
        /// <summary>
        /// Normal or disabled. Only normal lets the hover and click images show; disabled swallows
        /// left-button presses and releases.
        /// </summary>
        private State buttonState;
        private enum State
        {
            normal,
            disabled
        }

        /// <summary>
        /// Static, so entries loaded by one button are reused by all others. A JPG and a PNG with
        /// the same name share one key.
        /// </summary>
        static Dictionary<string, BitmapImage> dictAssets = new Dictionary<string, BitmapImage>();

        private string mImageName;
        /// <summary>
        /// Resets the state to normal and shows the base image, which puts it in the cache for
        /// later fallbacks.
        /// </summary>
        public string ImageName
        {
            get { return mImageName; }
            set 
            { 
                mImageName = value;
                buttonState = State.normal;
                SetDefaultImage();
            }
        }

        public void SetDisabledState()
        {
            buttonState = State.disabled;
            // Dimming the base image at 40% opacity is the only disabled look; no "_disabled"
            // asset is loaded here.
            Opacity = .4;
            SetDefaultImage();
        }

        /// <summary>
        /// Restores full opacity but keeps the current Source.
        /// </summary>
        public void SetNormalState()
        {
            buttonState = State.normal;
            Opacity = 1;
        }

        private bool mIsJPGExtension;
        public bool IsJPGExtension
        {
            get { return mIsJPGExtension; }
            set { mIsJPGExtension = value; }
        }

        private void SetDefaultImage()
        {
            SetImage(mImageName);
        }

        /// <summary>
        /// Builds a relative "Assets/&lt;name&gt;.jpg" or ".png" URI, choosing by IsJPGExtension.
        /// Returns null when opening the resource throws.
        /// </summary>
        public BitmapImage BitmapFromUri(string imageName)
        {
            string uri = "";
            if (mIsJPGExtension)
            {
                uri = "Assets/" + imageName + ".jpg";
            }
            else
            {
                uri = "Assets/" + imageName + ".png";
            }
            Uri imageUri = new Uri(uri, UriKind.Relative);
            try
            {
                // Opens the resource stream and closes it straight away, only to see whether it
                // exists before a BitmapImage is built on it.
                System.Windows.Application.GetResourceStream(imageUri)?.Stream.Dispose();
            }
            catch
            {
                return null;
            }

            return new BitmapImage(imageUri);
        }

        private void SetImage(string imageName)
        {
            // A cached entry for this exact name skips the resource probe.
            if (dictAssets.ContainsKey(imageName))
            {
                Source = dictAssets[imageName];
                return;
            }

            BitmapImage bitmapImage = BitmapFromUri(imageName);

            if (bitmapImage != null)
            {
                dictAssets.Add(imageName, bitmapImage);
                Source = bitmapImage;
            }

            else
            {
                // Strips the suffixes to reach the base name, so "play_click" becomes "play". That
                // key must already be cached, or the indexer throws.
                string normalImageName = GetNormalImageName(imageName);
                BitmapImage normalImage = dictAssets[normalImageName];
                // Caching the fallback under the variant's own name means the missing asset is
                // probed only once.
                dictAssets.Add(imageName, normalImage);
                Source = normalImage;
            }
        }

        private string GetNormalImageName(string imageName)
        {
            return imageName.Replace("_click", "").Replace("_hover", "").Replace("_disabled", "");
        }
        public CustomButtonImage()
        {
            MouseEnter += new System.Windows.Input.MouseEventHandler(CustomButtonImage_MouseEnter);
            MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(CustomButtonImage_MouseDown);
            MouseLeave += new System.Windows.Input.MouseEventHandler(CustomButtonImage_MouseLeave);
            // MouseMove reuses the enter handler, so the hover image comes back on the next move
            // after a release leaves the click image showing.
            MouseMove += new System.Windows.Input.MouseEventHandler(CustomButtonImage_MouseEnter);
            MouseLeftButtonUp += new MouseButtonEventHandler(CustomButtonImage_MouseLeftButtonUp);
        }

        /// <summary>
        /// Release does not change the picture. For a disabled button it only marks the event
        /// handled.
        /// </summary>
        void CustomButtonImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (buttonState == State.disabled)
            {
                e.Handled = true;
            }
        }

        void CustomButtonImage_MouseLeave(object sender, MouseEventArgs e)
        {
            SetImage(mImageName);
        }

        void CustomButtonImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (buttonState == State.normal)
            {
                string imageName = mImageName + "_click";
                SetImage(imageName);
            }
            else
            {
                e.Handled = true;
            }
        }

        void CustomButtonImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (buttonState == State.normal)
            {
                string imageName = mImageName + "_hover";
                SetImage(imageName);
            }
        }
    }
}
