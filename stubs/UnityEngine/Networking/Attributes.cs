// Stand-in for Unity's networking (UNet, UnityEngine.Networking): the attributes that mark networked members.
// In Unity the weaver turns them into network messages; here every device shares one world, so they only mark.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }
}
