/*
 * Implements an effect, registered as "Xamarin.ShowHidePassEffect", that adds a show/hide toggle
 * icon to a text field. On attach it places the hidden-eye icon at the end of the native EditText
 * and installs a touch listener. When a finger lifts over the icon, the listener switches between
 * masked and plain text and swaps the icon to match. Detaching does nothing, so the icon and
 * listener stay on the control.
 */
using System;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: Xamarin.Forms.ResolutionGroupName("Xamarin")]
[assembly: Xamarin.Forms.ExportEffect(typeof(DALSALIA.Droid.Renderers.ShowHidePassEffect), "ShowHidePassEffect")]

namespace DALSALIA.Droid.Renderers
{
    public class ShowHidePassEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {

        }

        private void ConfigureControl()
        {
            // The cast throws if the effect is attached to a control that is not an EditText.
            EditText editText = (EditText)Control;

            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_eye_hidden, 0);
            editText.SetOnTouchListener(new OnDrawableTouchListener());
        }
    }

    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v is EditText && e.Action == MotionEventActions.Up)
            {
                EditText editText = (EditText)v;

                // Index 2 is the right-hand drawable. With Width 600 and an icon 48 wide, a lift
                // at X 552 or more, within the field, counts as an icon tap.
                if (e.GetX() >= (editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width()))
                {
                    // A null transformation means the text is shown plainly, so this tap masks it
                    // again and shows the hidden icon. The other branch unmasks the text and shows
                    // the open eye.
                    if (editText.TransformationMethod == null)
                    {
                        editText.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_eye_hidden, 0);
                    }
                    else
                    {
                        editText.TransformationMethod = null;
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_eye, 0);
                    }
                    // Returning true consumes the icon tap. Any other touch returns false, so the
                    // EditText still handles focus and cursor placement.
                    return true;
                }
            }
            return false;
        }
    }
}
