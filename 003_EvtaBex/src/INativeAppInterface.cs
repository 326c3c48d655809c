/*
 * Two-way bridge to native app features. Callers send a NativeAppCommand through HandleCommand,
 * with optional args, and get an int back. Native code raises NativeAppEvent values through
 * AppEventHandler.
 */
using System;

namespace EvtaBex
{
    public interface INativeAppInterface
    {
        event NativeAppEventHandlerImpl AppEventHandler;
        int HandleCommand(NativeAppCommand cmd, object args = null);
    }

    public enum NativeAppEvent
    {
        DemoEscapeButtonClick,
    }

    public enum NativeAppCommand
    {
        StartDemoEscapeButton,
        StopDemoEscapeButton,
        LaunchBluetoothSettings,
        LaunchLocationSourceSettings,
    }

    public delegate void NativeAppEventHandlerImpl(NativeAppEvent eventId, EventArgs eventArgs = null);
}
