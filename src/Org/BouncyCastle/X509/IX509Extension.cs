/*
 * Lists an object's critical and non-critical extension OIDs and fetches an extension's
 * octet-string value by OID; the string overload is obsolete.
 */
using System;

using Org.BouncyCastle.Asn1;

namespace Org.BouncyCastle.X509
{
	public interface IX509Extension
	{
		Org.BouncyCastle.Utilities.Collections.ISet GetCriticalExtensionOids();
		Org.BouncyCastle.Utilities.Collections.ISet GetNonCriticalExtensionOids();

		[Obsolete("Use version taking a DerObjectIdentifier instead")]
		Asn1OctetString GetExtensionValue(string oid);
		Asn1OctetString GetExtensionValue(DerObjectIdentifier oid);
	}
}
