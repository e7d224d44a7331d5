/*
 * Carries a ContextData to event handlers. A handler sets RetrievalAccepted to accept it, and it
 * starts as false.
 */
using System;
using Garvevik.Types;

namespace ValtaNix.Service
{
    internal class ContextRetrievalEventArgs : EventArgs
    {
        public ContextRetrievalEventArgs(ContextData context)
        {
            Context = context;
            RetrievalAccepted = false;
        }

        public ContextData Context { get; private set; }
        public bool RetrievalAccepted { get; set; } 
    }
}
