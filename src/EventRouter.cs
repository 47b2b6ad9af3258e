/*
 * Forwards a named event to one configured object by calling a method on it by name through
 * SendMessage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventRouter : MonoBehaviour
{
    [Serializable]
    public class  EventRouterChild
    {
        public string Key;
        public GameObject TargetObject;
        public string FunctionName;
    }

    public EventRouterChild[] Endpoints;

    public void TriggerEvent(string key)
    {
        if (Endpoints == null)
            return;

        for (int i = 0; i < Endpoints.Length; i++)
        {
            // Keys are compared case-sensitively, and only the first matching endpoint fires, so
            // later duplicates are ignored.
            if (Endpoints[i].Key == key)
            {
                Endpoints[i].TargetObject.SendMessage(Endpoints[i].FunctionName);
                return;
            }
        }
    }
}
