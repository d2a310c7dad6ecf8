/*
 * Stand-in for Managed DirectX's DirectInput (Microsoft.DirectX.DirectInput): a keyboard device
 * that keeps what is set on it and never reports a key.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public enum Key { Escape = 1 }
    [Flags] public enum CooperativeLevelFlags { NonExclusive = 2, Background = 8 }

    public static class SystemGuid
    {
        public static readonly Guid Keyboard = Guid.NewGuid();
    }

    public class Device
    {
        public readonly Guid Guid;
        public WaitHandle EventNotification;
        public Device(Guid deviceGuid) { Guid = deviceGuid; }
        public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags) { }
        public void SetEventNotification(WaitHandle deviceEvent) { EventNotification = deviceEvent; }
        public void Acquire() { }
        public Key[] GetPressedKeys() { return new Key[0]; }
    }
}
