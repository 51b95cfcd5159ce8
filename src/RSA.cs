/*
 * Extracts the modulus and exponent from a base64 public key by parsing its ASN.1 with
 * Mono.Security.ASN1 through reflection.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;

class RSA
{
	public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent)
	{
		var publicKeyByteValue = Convert.FromBase64String(publicKey);
		// If this type can't be resolved, GetType returns null and the next line throws.
		var mono = Type.GetType("Mono.Security.ASN1");
		var monoCtor = mono.GetConstructor(new [] { typeof(byte[]) });
		var monoValueProperty = mono.GetProperty("Value");
		var monoItemProperty = mono.GetProperty("Item");
		var m1 = monoCtor.Invoke(new object[] { publicKeyByteValue });
		var m2 = monoItemProperty.GetValue(m1, new object[] { 1 });
		var firstPart = (byte[]) monoValueProperty.GetValue(m2, null);
		// The first byte of the second element's value is dropped, and the rest is parsed again;
		// its first two children give modulus and exponent.
		var data = new byte[firstPart.Length - 1];
		Array.Copy(firstPart, 1, data, 0, firstPart.Length - 1);
		var m3 = monoCtor.Invoke(new object[] { data });
		var m4 = monoItemProperty.GetValue(m3, new object[] { 0 });
		var m5 = monoItemProperty.GetValue(m3, new object[] { 1 });
		modulus = (byte[]) monoValueProperty.GetValue(m4, null);
		exponent = (byte[]) monoValueProperty.GetValue(m5, null);
	}
}
