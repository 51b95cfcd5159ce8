/*
 * Covers helpers that no level reaches. The first test builds a DER public-key structure from a
 * freshly generated RSA key and passes it as base64 to RSA.SimpleParseASN1, which it calls through
 * reflection. The second checks Average's ring-buffer arithmetic. The last runs one engine frame
 * so DemoScript draws its GUI. Engine state is reset around every test.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// The public helpers that no level uses: RSA key parsing, Average and DemoScript.
public class HelperTests : IDisposable
{
    /// <summary>
    /// Reset both before and after each test, so each one starts and ends with fresh engine state.
    /// </summary>
    public HelperTests() { EngineHost.Reset(); }
    public void Dispose() { EngineHost.Reset(); }

    /// <summary>
    /// Builds one DER element as tag, length and body. Bodies under 128 bytes use a single length
    /// byte; under 256 bytes, 0x81 and one byte; otherwise 0x82 and two bytes. For example, a
    /// 270-byte body gets 82 01 0E.
    /// </summary>
    static byte[] Der(byte tag, params byte[][] parts)
    {
        byte[] body = parts.SelectMany(p => p).ToArray();
        byte[] length = body.Length < 128 ? new[] { (byte)body.Length }
            : body.Length < 256 ? new byte[] { 0x81, (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
        return new[] { tag }.Concat(length).Concat(body).ToArray();
    }

    static byte[] Integer(byte[] value)
    {
        // DER integers are signed, so a leading 0 byte is added when the top bit is set; a modulus
        // starting with 0xC3 becomes 00 C3 and so on.
        return Der(0x02, (value[0] & 0x80) != 0 ? new byte[] { 0 } : new byte[0], value);
    }

    /// <summary>
    /// The modulus and exponent come back through the args array, since Invoke copies ref
    /// parameters there. The TargetInvocationException is unwrapped so that Assert.Throws sees the
    /// parser's own FormatException.
    /// </summary>
    static void Parse(string key, ref byte[] modulus, ref byte[] exponent)
    {
        object[] args = { key, modulus, exponent };
        try { typeof(GameSettings).Assembly.GetType("RSA").GetMethod("SimpleParseASN1").Invoke(null, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
        modulus = (byte[])args[1];
        exponent = (byte[])args[2];
    }

    [Fact]
    public void RsaPublicKeyGivesItsModulusAndExponent()
    {
        RSAParameters p = new RSACryptoServiceProvider(1024).ExportParameters(false);
        byte[] algorithm = Der(0x30, Der(0x06, new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 }), new byte[] { 0x05, 0x00 });
        // The 0 byte that opens the BIT STRING is its unused-bit count, followed by the SEQUENCE
        // of modulus and exponent.
        byte[] spki = Der(0x30, algorithm, Der(0x03, new byte[] { 0 }, Der(0x30, Integer(p.Modulus), Integer(p.Exponent))));
        byte[] modulus = null, exponent = null;

        Parse(Convert.ToBase64String(spki), ref modulus, ref exponent);

        // Leading zero bytes are stripped before comparing, so the sign padding added by Integer
        // does not matter.
        Assert.Equal(p.Modulus, modulus.SkipWhile(b => b == 0).ToArray());
        Assert.Equal(p.Exponent, exponent);
        Assert.Throws<FormatException>(() => Parse("not base64!", ref modulus, ref exponent));
    }

    [Fact]
    public void AverageRunsOverARingOfSamples()
    {
        Average average = new GameObject("Average").AddComponent<Average>();
        average.InitAverage(4);
        average.UpdateAverage(8);
        // A single sample of 8 in a ring of 4 gives 8 / 4 = 2, so the divisor is the ring size
        // even before the ring fills.
        Assert.Equal(2f, average.GetAverage());
        foreach (float sample in new float[] { 4, 4, 4, 12 }) average.UpdateAverage(sample);
        // The fifth sample, 12, wraps into slot 0 and replaces the 8, giving (4 + 4 + 4 + 12) / 4
        // = 6.
        Assert.Equal(6f, average.GetAverage());
        Assert.Equal(12f, average.GetAverageAtIndex(0));
        // Index 4 lies past the ring of 4 and reads as 0.
        Assert.Equal(0f, average.GetAverageAtIndex(4));
        average.InitAverage(0);   // a new start forgets the old sum
        average.UpdateAverage(7);
        Assert.Equal(7f, average.GetAverage());
    }

    [Fact]
    public void DemoScriptDrawsItsBox()
    {
        DemoScript demo = new GameObject("Demo").AddComponent<DemoScript>();
        demo.guiSkin = new GUISkin();
        // One frame at Program.FrameTime is enough for the component to draw; GUI.Shown then holds
        // the drawn text.
        EngineHost.Frame(Program.FrameTime);
        Assert.Contains("Click Here", GUI.Shown);
    }
}
