/*
 * Holds a salesperson record: key, status, name, commission rate, classification, email, sync
 * identifier and sync timestamp.
 */
using System;

namespace Model.Entities
{
	public class VEND
	{

		public string CVE_VEND { get; set; }

		public string STATUS { get; set; }

		public string NOMBRE { get; set; }

		public float COMI { get; set; }

		public string CLASIFIC { get; set; }

		public string CORREOE { get; set; }

		public string UUID { get; set; }

		public DateTime VERSION_SINC { get; set; }

	}
}
