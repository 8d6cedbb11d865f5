using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// One attribute per class; it is not inherited, so subclasses must declare their own id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class MessageEncoderAttribute : SerialEngine.Industry.CreatableAttribute
	{
		public Type[] SupportedInterfaces { get; set; }

		/// <summary>
		/// When true, the encoder will automatically appear as an IDataDestination
		/// for any source of data.  When false, it will only appear after connecting
		/// the encoder explicitly through endpoint.DataConnections.
		/// </summary>
		public bool RegisterAsGlobalDestination { get; set; }

		public MessageEncoderAttribute(Type MessageDataType, string strId,
			string strName, bool bRegisterAsGlobalDestination = true)
			: base(strId, strName)
		{
			// The single-type overload is wrapped in an array so registration code can always
			// iterate over SupportedInterfaces.
			SupportedInterfaces = new Type[] { MessageDataType };
			RegisterAsGlobalDestination = bRegisterAsGlobalDestination;
		}

		public MessageEncoderAttribute(Type[] aMessageDataTypes, string strId,
			string strName, bool bRegisterAsGlobalDestination = true)
			: base(strId, strName)
		{
			SupportedInterfaces = aMessageDataTypes;
			RegisterAsGlobalDestination = bRegisterAsGlobalDestination;
		}
	}
}
