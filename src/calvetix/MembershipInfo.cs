/*
 * Thrift struct that carries a membership type (field 1, i32) and an id (field 2, i64). Read loops
 * over fields until the stop marker, accepts each field only with its expected wire type and skips
 * everything else, then throws TProtocolException with INVALID_DATA if either field never arrived.
 * Write always emits both fields in ID order, followed by the stop marker.
 */
namespace calvetix
{
	using System;
	using System.Text;
	using Thrift;
	using Thrift.Collections;
	using Thrift.Protocol;
	using Thrift.Transport;

	[Serializable]
	public class MembershipInfo : TBase
	{

		public MembershipInfo() {
		}

		public MembershipInfo(int type, long id) : this() {
			this.Type = type;
			this.Id = id;
		}

		public int Type { get; set; }

		public long Id { get; set; }

		public void Read (TProtocol iprot)
		{
			bool isset_type = false;
			bool isset_id = false;
			TField field;
			iprot.ReadStructBegin();
			while (true)
			{
				field = iprot.ReadFieldBegin();
				if (field.Type == TType.Stop) { 
					break;
				}
				switch (field.ID)
				{
					case 1:
						// A matching ID with the wrong wire type is skipped and still counts as
						// missing.
						if (field.Type == TType.I32) {
							Type = iprot.ReadI32();
							isset_type = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I64) {
							Id = iprot.ReadI64();
							isset_id = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						// Unknown field IDs are skipped, so data written with extra fields still
						// reads.
						TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			if (!isset_type)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_id)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("MembershipInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "type";
			field.Type = TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Type);
			oprot.WriteFieldEnd();
			field.Name = "id";
			field.Type = TType.I64;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(Id);
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Formats as, for example, "MembershipInfo(Type: 3, Id: 42)".
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("MembershipInfo(");
			__sb.Append("Type: ");
			__sb.Append(Type);
			__sb.Append(", Id: ");
			__sb.Append(Id);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
