// Stand-in for InControl: one input device (the host's gamepad) whose buttons the host presses with InputDevice.SetPressed
// and whose sticks it holds with InputDevice.SetStick.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum InputControlType { Action1, Action2, Action3, Action4, LeftBumper, RightBumper, Start, Back }

    public class OneAxisInputControl
    {
        bool mState, mPrev;
        int mFrame = -1;

        // The change takes effect at the next frame: WasPressed/WasReleased hold during exactly that frame.
        internal void Set(bool pressed)
        {
            mPrev = IsPressed;
            mState = pressed;
            mFrame = Time.frameCount + 1;
        }

        public virtual bool IsPressed
        {
            get { return Time.frameCount >= mFrame ? mState : mPrev; }
        }

        public virtual bool WasPressed
        {
            get { return Time.frameCount == mFrame && mState && !mPrev; }
        }

        public virtual bool WasReleased
        {
            get { return Time.frameCount == mFrame && !mState && mPrev; }
        }

        public virtual float Value
        {
            get { return IsPressed ? 1 : 0; }
        }

        public static implicit operator float(OneAxisInputControl instance)
        {
            return instance.Value;
        }
    }

    public class InputControl : OneAxisInputControl
    {
    }

    // A stick's axis: holds the value the host sets.
    class AxisControl : InputControl
    {
        public float value;

        public override float Value
        {
            get { return value; }
        }
    }

    public class TwoAxisInputControl
    {
        public Vector2 Vector { get; internal set; }
    }

    public class InputDevice
    {
        class AnyControl : InputControl
        {
            public InputDevice device;

            public override bool IsPressed
            {
                get { return device.Any(c => c.IsPressed); }
            }

            public override bool WasPressed
            {
                get { return device.Any(c => c.WasPressed); }
            }

            public override bool WasReleased
            {
                get { return device.Any(c => c.WasReleased); }
            }
        }

        readonly Dictionary<InputControlType, InputControl> mControls = new Dictionary<InputControlType, InputControl>();

        public InputDevice()
        {
            foreach (InputControlType t in System.Enum.GetValues(typeof(InputControlType)))
            {
                mControls[t] = new InputControl();
            }
            AnyButton = new AnyControl { device = this };
        }

        bool Any(System.Func<InputControl, bool> test)
        {
            foreach (InputControl c in mControls.Values)
            {
                if (test(c))
                {
                    return true;
                }
            }
            return false;
        }

        public InputControl Action1 { get { return mControls[InputControlType.Action1]; } }
        public InputControl Action2 { get { return mControls[InputControlType.Action2]; } }
        public InputControl Action3 { get { return mControls[InputControlType.Action3]; } }
        public InputControl Action4 { get { return mControls[InputControlType.Action4]; } }
        public InputControl LeftBumper { get { return mControls[InputControlType.LeftBumper]; } }
        public InputControl RightBumper { get { return mControls[InputControlType.RightBumper]; } }
        public InputControl AnyButton { get; }
        public InputControl LeftStickX { get; } = new AxisControl();
        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();

        public InputControl GetControl(InputControlType controlType)
        {
            return mControls[controlType];
        }

        public void SetPressed(InputControlType control, bool pressed)
        {
            mControls[control].Set(pressed);
        }

        public void SetStick(bool left, Vector2 value)
        {
            if (left)
            {
                ((AxisControl)LeftStickX).value = value.x;
            }
            else
            {
                RightStick.Vector = value;
            }
        }
    }

    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice();
        /// <summary>
        /// Stored but never read here: RightStick.Vector comes back exactly as set, whereas
        /// InControl flips stick Y values when this is true.
        /// </summary>
        public static bool InvertYAxis { get; set; }

        // the host's gamepad
        public static int NumAttachedJoysticks
        {
            // Fixed at 1 whatever is attached, unlike InControl, which counts the devices actually
            // connected.
            get { return 1; }
        }
    }
}
