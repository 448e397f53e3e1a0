// Stand-in for Stan's Assets' event dispatcher (UnionAssets.FLE), used by the billing and game-center stand-ins.
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    public delegate void DataEventHandlerFunction(CEvent e);

    public class CEvent
    {
        public CEvent(object data) { this.data = data; }
        public object data { get; private set; }
    }

    public class EventDispatcherBase
    {
        private Dictionary<string, List<DataEventHandlerFunction>> mListeners = new Dictionary<string, List<DataEventHandlerFunction>>();

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            List<DataEventHandlerFunction> list;
            if (!mListeners.TryGetValue(eventName, out list))
                mListeners[eventName] = list = new List<DataEventHandlerFunction>();
            if (!list.Contains(handler))
                list.Add(handler);
        }

        public void removeEventListener(string eventName, DataEventHandlerFunction handler)
        {
            List<DataEventHandlerFunction> list;
            if (mListeners.TryGetValue(eventName, out list))
                list.Remove(handler);
        }

        // Listeners may remove themselves while being called, so a copy is walked.
        public void dispatch(string eventName, object data)
        {
            List<DataEventHandlerFunction> list;
            if (!mListeners.TryGetValue(eventName, out list))
                return;
            CEvent e = new CEvent(data);
            foreach (DataEventHandlerFunction handler in list.ToArray())
                handler(e);
        }
    }

    public class EventDispatcher : MonoBehaviour
    {
        private EventDispatcherBase mBase = new EventDispatcherBase();

        public void addEventListener(string eventName, DataEventHandlerFunction handler) { mBase.addEventListener(eventName, handler); }
        public void removeEventListener(string eventName, DataEventHandlerFunction handler) { mBase.removeEventListener(eventName, handler); }
        public void dispatch(string eventName, object data) { mBase.dispatch(eventName, data); }
    }
}
