/*
 * Listener on a port that can be started, stopped and given listeners of type TEventListener.
 */
using System;

namespace WeltaRa.EnvironmentConnector
{
    public interface IPlayerListener<TEventListener>
    {
        Int32 Port { get; }
        void startListener();
        void stopListener();
        void addEventListener(TEventListener eventListener);
    }
}
