/*
 * Marks a concrete MEvent subclass for automatic registration; because it is not inherited, each
 * subclass must carry it itself.
 */
using System;

namespace com.github.valrovia.TwitchTrolling.MEvents
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class MEventRegisterAttribute : Attribute { }
}
