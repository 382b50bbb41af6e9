namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers
{
    /// <summary>
    /// Request identifier factory.
    /// This class provides thread safe access to the Create method which returns request identifier as ascending number.
    /// When the <see cref="System.Int32"/> maximum of the defined type <see cref="_iRequestId"/> is reached, counting starts from zero.
    /// </summary>
    internal sealed class RequestIdentifierFactory
	{
        /// <summary>
		/// Helper object providing ability for syncronous access to share data.
		/// </summary>
		private static object _SyncRoot = new object();
        /// <summary>
        /// Current run time value of the identification number created by the factory.
        /// </summary>
        private int _iRequestId = 0;

        /// <summary>
        /// Creates request identifier for other services. Returned value is ascending number.
        /// </summary>
        /// <returns>Request identifier as ascending number.</returns>
        public int Create()
        {
            int nRequestId;

            // Like the managed factory, the lock is static and shared by every instance of this
            // class.
            lock (_SyncRoot)
            {
                // The first call returns 1. After int.MaxValue the counter wraps to 0, so 0 is
                // returned only after a wrap and values repeat from there.
                if (_iRequestId < int.MaxValue)
                {
                    _iRequestId++;
                }
                else
                {
                    _iRequestId = 0;
                }

                nRequestId = _iRequestId;
            }

            return nRequestId;
        }
	}
}
