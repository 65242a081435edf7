namespace Melnolia.Data.Internal.ADO.Net
{
    using System.Runtime.Serialization;
    using Melnolia.Data.Internal.ADO.Net.Properties;
    using Melnolia.Data.Internal.DotNetDSI;

    /// <summary>
    /// Creates SException objects
    /// </summary>
    public class SExceptionFactory
    {
        //*************************************************************************
        //  Constructor: SExceptionFactory()
        //
        /// <summary>
        /// Constructs an instance of a SExceptionFactory.
        /// </summary>
        //*************************************************************************
        public SExceptionFactory()
        {
        }

        /// <summary>
        /// Virtual so a subclass assigned to the public static Instance field can change which
        /// exception callers receive. Every caller goes through Instance.
        /// </summary>
        public virtual SException CreateException(DSIException e)
        {
            return new SException(e);
        }

        /// <summary>
        /// Used when an SException is rebuilt from serialized data, so it must stay in step with
        /// SException's serialization constructor.
        /// </summary>
        public virtual SException CreateException(SerializationInfo info, StreamingContext context)
        {
            return new SException(info, context);
        }

        #region Fields

        /// <summary>
        /// The instance of the factory that should be used
        /// </summary>
        public static SExceptionFactory Instance = new SExceptionFactory();

        #endregion
    }
}
