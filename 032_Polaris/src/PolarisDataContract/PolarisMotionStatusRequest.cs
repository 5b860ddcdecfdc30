/*
 * Defines the MotionStatus command message, which carries one boolean sent as text under the key
 * "MotionStatus". Parse accepts only matching requests, and the protected constructor restores the
 * flag.
 */
using NormeZo.DataContract;
using System.Collections.Generic;
using System.Globalization;

namespace PolarisDataContract
{
    public class PolarisMotionStatusRequest : Request
    {
		
		public const string CommandToken = "MotionStatus";
		
		public bool MotionStatus { get; set; }
        
		public PolarisMotionStatusRequest(bool motionStatus)
        {
			APIKey = Data.ApiKey;
			Command = CommandToken;
			
			MotionStatus = motionStatus;

			// Parameters and CommandTags are replaced with empty collections before the entries
			// below are added.
			Parameters = new Dictionary< string, string >();
			CommandTags = new HashSet< string >();
			
			Parameters[ "Sender" ] = Sender;
			// The flag is written as "True" or "False", which bool.TryParse reads back.
			Parameters[ CommandToken ] = MotionStatus.ToString(CultureInfo.InvariantCulture);
        }
        
		public static PolarisMotionStatusRequest Parse( IRequest request )
		{
			if ( request == null)
				return null;
			
			if ( request.Command != CommandToken )
				return null;
			
			return new PolarisMotionStatusRequest( request );
		}


        public string StatusParameters { get; set; }

        /// <summary>
        /// Restores StatusParameters and MotionStatus.
        /// </summary>
        protected PolarisMotionStatusRequest(IRequest commandRequest)
			: base( commandRequest )
		{
			if ( commandRequest != null && commandRequest.Parameters.Count > 0 )
			{
				foreach ( KeyValuePair< string,string > pair in commandRequest.Parameters )
				{
					if ( pair.Key == "StatusParameters" )
					{
						StatusParameters = pair.Value;
                        
					}
					else if ( pair.Key == CommandToken )
					{
						// bool.TryParse ignores case, and any other text, such as "1", leaves
						// motionStatus false.
						bool.TryParse( pair.Value, out bool motionStatus );
						MotionStatus = motionStatus;
					}
                }
            }
        }
    }
}
