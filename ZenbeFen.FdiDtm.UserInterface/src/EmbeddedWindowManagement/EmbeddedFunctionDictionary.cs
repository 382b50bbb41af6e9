using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    /// <summary>
    /// The open embedded functions by instance id, enumerated in the order they were added (the last is the most
    /// recently opened). Not synchronized: callers lock it.
    /// </summary>
    internal sealed class EmbeddedFunctionDictionary : IEnumerable<EmbeddedFunctionViewModel>
    {
        private readonly List<EmbeddedFunctionViewModel> _Functions = new List<EmbeddedFunctionViewModel>();

        public int Count => _Functions.Count;

        /// <summary>Adds the function; one with the same instance id already open is an error.</summary>
        public void Add(EmbeddedFunctionViewModel embeddedFunction)
        {
            if (TryGetValue(embeddedFunction.InstanceId, out _))
            {
                throw new ArgumentException($"An embedded function with InvokeId={embeddedFunction.InstanceId} is already open.");
            }

            _Functions.Add(embeddedFunction);
        }

        public bool Remove(EmbeddedFunctionViewModel embeddedFunction) => _Functions.Remove(embeddedFunction);

        public bool TryGetValue(Guid instanceId, out EmbeddedFunctionViewModel embeddedFunction)
        {
            embeddedFunction = _Functions.Find(function => function.InstanceId == instanceId);
            return embeddedFunction != null;
        }

        public void Clear() => _Functions.Clear();

        public IEnumerator<EmbeddedFunctionViewModel> GetEnumerator() => _Functions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
