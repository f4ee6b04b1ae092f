/*
 * Internal contract for an object that can be revealed and raises an event to request that.
 */
using System;

namespace EasyPDF.Interfaces
{
    internal interface IRevealable
    {
        event EventHandler RevelationRequested;

        void Reveal();
    }
}
