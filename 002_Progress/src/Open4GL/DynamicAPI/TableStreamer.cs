using System.IO;
using System.Collections;

namespace Progress.Open4GL.DynamicAPI {
	
	using Progress.Open4GL;
	
	/// <summary> This entity is the one used on the external interface (client side) to
	/// write data out the Client onto a stream. 
	/// </summary>
	/// <seealso cref="InputTableStreamer">
	/// </seealso>
	internal class TableStreamer:Interruptable {
		/// <summary> Actually do the streaming out.</summary>
		/// <param name="parms">ParameterSet containing the values to be sent.
		/// </param>
		public virtual void  streamOut(ParameterSet parms, int serverMajorVersion) 
	{
			// InputTableStreamerNoSchema is itself an InputTableStreamer, so it must be tested
			// first. On that path schemas is null and serverMajorVersion is not passed.
			if (streamer is InputTableStreamerNoSchema)
				((InputTableStreamerNoSchema) streamer).streamOut(parms);
			else
				streamer.streamOut(parms, schemas, serverMajorVersion);
		}
		
		public virtual void  stop() {
			streamer.stop();
		}
		
		/// <summary>
		/// A null MetaSchema selects the no-schema streamer.
		/// </summary>
		internal TableStreamer(Stream outStream, MetaSchema s) {
			if (s != null) {
				streamer = new InputTableStreamer(outStream);
				schemas = s.Schemas;
			}
			else
				streamer = new InputTableStreamerNoSchema(outStream);
		}
		
		private InputTableStreamer streamer;
		private ArrayList schemas;
	}
}
