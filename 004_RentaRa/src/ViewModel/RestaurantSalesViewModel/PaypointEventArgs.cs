using System;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The events a PayPoint terminal integration raises: a status change while it works, and its result.
    /// </summary>
    public enum integrationEvents
    {
        STATUS,
        RESULT
    }

    /// <summary>
    /// What a PayPoint terminal event hands to its handlers: which event, and for a status the status type.
    /// </summary>
    public class PaypointEventArgs : EventArgs
    {
        public PaypointEventArgs(integrationEvents integrationEvent, short statusType)
        {
            IntegrationEvent = integrationEvent;
            StatusType = statusType;
        }

        public integrationEvents IntegrationEvent { get; }

        public short StatusType { get; }
    }
}
