// Stand-in for Easy Save 2's serializers, one per type ES2Init registers (plug-in not available here).
using System;
using UnityEngine;

// C# primitives and string: the BinaryWriter's own encoding.
public sealed class ES2_bool : ES2Type
{
    public ES2_bool() : base(typeof(bool)) { key = 1; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((bool)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadBoolean();
    }
}

public sealed class ES2_byte : ES2Type
{
    public ES2_byte() : base(typeof(byte)) { key = 2; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((byte)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadByte();
    }
}

public sealed class ES2_char : ES2Type
{
    public ES2_char() : base(typeof(char)) { key = 3; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((char)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadChar();
    }
}

public sealed class ES2_decimal : ES2Type
{
    public ES2_decimal() : base(typeof(decimal)) { key = 4; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((decimal)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadDecimal();
    }
}

public sealed class ES2_double : ES2Type
{
    public ES2_double() : base(typeof(double)) { key = 5; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((double)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadDouble();
    }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float)) { key = 6; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((float)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadSingle();
    }
}

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { key = 7; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((int)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt32();
    }
}

public sealed class ES2_long : ES2Type
{
    public ES2_long() : base(typeof(long)) { key = 8; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((long)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt64();
    }
}

public sealed class ES2_short : ES2Type
{
    public ES2_short() : base(typeof(short)) { key = 9; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((short)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt16();
    }
}

public sealed class ES2_string : ES2Type
{
    public ES2_string() : base(typeof(string)) { key = 10; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((string)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadString();
    }
}

public sealed class ES2_uint : ES2Type
{
    public ES2_uint() : base(typeof(uint)) { key = 11; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((uint)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadUInt32();
    }
}

public sealed class ES2_ulong : ES2Type
{
    public ES2_ulong() : base(typeof(ulong)) { key = 12; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((ulong)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadUInt64();
    }
}

public sealed class ES2_ushort : ES2Type
{
    public ES2_ushort() : base(typeof(ushort)) { key = 13; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((ushort)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadUInt16();
    }
}

public sealed class ES2_sbyte : ES2Type
{
    public ES2_sbyte() : base(typeof(sbyte)) { key = 14; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((sbyte)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadSByte();
    }
}

// Any enum, kept as its number; the reader turns it back into the enum asked for.
public sealed class ES2_Enum : ES2Type
{
    public ES2_Enum() : base(typeof(Enum)) { key = 15; }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write(Convert.ToInt64(data));
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt64();
    }
}

// Unity value types: their numbers in order.
public sealed class ES2_Vector2 : ES2Type
{
    public ES2_Vector2() : base(typeof(Vector2)) { key = 16; }

    public override void Write(object data, ES2Writer writer)
    {
        Vector2 v = (Vector2)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
    }

    public override object Read(ES2Reader reader)
    {
        return new Vector2(reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { key = 17; }

    public override void Write(object data, ES2Writer writer)
    {
        Vector3 v = (Vector3)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
        writer.writer.Write(v.z);
    }

    public override object Read(ES2Reader reader)
    {
        return new Vector3(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Vector4 : ES2Type
{
    public ES2_Vector4() : base(typeof(Vector4)) { key = 18; }

    public override void Write(object data, ES2Writer writer)
    {
        Vector4 v = (Vector4)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
        writer.writer.Write(v.z);
        writer.writer.Write(v.w);
    }

    public override object Read(ES2Reader reader)
    {
        return new Vector4(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Quaternion : ES2Type
{
    public ES2_Quaternion() : base(typeof(Quaternion)) { key = 19; }

    public override void Write(object data, ES2Writer writer)
    {
        Quaternion v = (Quaternion)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
        writer.writer.Write(v.z);
        writer.writer.Write(v.w);
    }

    public override object Read(ES2Reader reader)
    {
        return new Quaternion(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Color : ES2Type
{
    public ES2_Color() : base(typeof(Color)) { key = 20; }

    public override void Write(object data, ES2Writer writer)
    {
        Color v = (Color)data;
        writer.writer.Write(v.r);
        writer.writer.Write(v.g);
        writer.writer.Write(v.b);
        writer.writer.Write(v.a);
    }

    public override object Read(ES2Reader reader)
    {
        return new Color(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Rect : ES2Type
{
    public ES2_Rect() : base(typeof(Rect)) { key = 21; }

    public override void Write(object data, ES2Writer writer)
    {
        Rect v = (Rect)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
        writer.writer.Write(v.width);
        writer.writer.Write(v.height);
    }

    public override object Read(ES2Reader reader)
    {
        return new Rect(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Color32 : ES2Type
{
    public ES2_Color32() : base(typeof(Color32)) { key = 22; }

    public override void Write(object data, ES2Writer writer)
    {
        Color32 v = (Color32)data;
        writer.writer.Write(v.r);
        writer.writer.Write(v.g);
        writer.writer.Write(v.b);
        writer.writer.Write(v.a);
    }

    public override object Read(ES2Reader reader)
    {
        return new Color32(reader.reader.ReadByte(), reader.reader.ReadByte(), reader.reader.ReadByte(), reader.reader.ReadByte());
    }
}

public sealed class ES2_Bounds : ES2Type
{
    public ES2_Bounds() : base(typeof(Bounds)) { key = 23; }

    public override void Write(object data, ES2Writer writer)
    {
        Bounds v = (Bounds)data;
        writer.Write(v.center);
        writer.Write(v.size);
    }

    public override object Read(ES2Reader reader)
    {
        Vector3 center = reader.Read<Vector3>();
        return new Bounds(center, reader.Read<Vector3>());
    }
}

public sealed class ES2_Matrix4x4 : ES2Type
{
    public ES2_Matrix4x4() : base(typeof(Matrix4x4)) { key = 24; }

    public override void Write(object data, ES2Writer writer)
    {
        Matrix4x4 v = (Matrix4x4)data;
        for (int i = 0; i < 16; i++) writer.writer.Write(v[i]);
    }

    public override object Read(ES2Reader reader)
    {
        Matrix4x4 v = new Matrix4x4();
        for (int i = 0; i < 16; i++) v[i] = reader.reader.ReadSingle();
        return v;
    }
}

// A texture: name, size, then its pixels row by row.
public sealed class ES2_Texture2D : ES2Type
{
    public ES2_Texture2D() : base(typeof(Texture2D)) { key = 25; }

    public override void Write(object data, ES2Writer writer)
    {
        Texture2D texture = (Texture2D)data;
        writer.writer.Write(texture.name ?? "");
        writer.writer.Write(texture.width);
        writer.writer.Write(texture.height);
        for (int y = 0; y < texture.height; y++)
            for (int x = 0; x < texture.width; x++)
                writer.Write(texture.GetPixel(x, y));
    }

    public override object Read(ES2Reader reader)
    {
        string name = reader.reader.ReadString();
        int width = reader.reader.ReadInt32();
        int height = reader.reader.ReadInt32();
        Texture2D texture = new Texture2D(width, height);
        texture.name = name;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                texture.SetPixel(x, y, reader.Read<Color>());
        texture.Apply();
        return texture;
    }
}

// Scene objects and mesh data: the game never saves these, so here they are refused.
public sealed class ES2_Mesh : ES2Type
{
    public ES2_Mesh() : base(typeof(Mesh)) { key = 26; }

    public override void Write(object data, ES2Writer writer)
    {
        // Easy Save 2 itself can save and load a Mesh. This stub instead throws
        // NotSupportedException from Write and Read, as do the Material, Transform, collider,
        // BoneWeight and SkinnedMeshRenderer serializers below.
        throw new NotSupportedException("ES2: Mesh is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: Mesh is not read here");
    }
}

public sealed class ES2_Material : ES2Type
{
    public ES2_Material() : base(typeof(Material)) { key = 27; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: Material is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: Material is not read here");
    }
}

public sealed class ES2_Transform : ES2Type
{
    public ES2_Transform() : base(typeof(Transform)) { key = 28; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: Transform is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: Transform is not read here");
    }
}

public sealed class ES2_BoxCollider : ES2Type
{
    public ES2_BoxCollider() : base(typeof(BoxCollider)) { key = 29; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: BoxCollider is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: BoxCollider is not read here");
    }
}

public sealed class ES2_CapsuleCollider : ES2Type
{
    public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) { key = 30; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: CapsuleCollider is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: CapsuleCollider is not read here");
    }
}

public sealed class ES2_SphereCollider : ES2Type
{
    public ES2_SphereCollider() : base(typeof(SphereCollider)) { key = 31; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: SphereCollider is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: SphereCollider is not read here");
    }
}

public sealed class ES2_MeshCollider : ES2Type
{
    public ES2_MeshCollider() : base(typeof(MeshCollider)) { key = 32; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: MeshCollider is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: MeshCollider is not read here");
    }
}

public sealed class ES2_BoneWeight : ES2Type
{
    public ES2_BoneWeight() : base(typeof(BoneWeight)) { key = 33; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: BoneWeight is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: BoneWeight is not read here");
    }
}

public sealed class ES2_SkinnedMeshRenderer : ES2Type
{
    public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) { key = 34; }

    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2: SkinnedMeshRenderer is not saved here");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2: SkinnedMeshRenderer is not read here");
    }
}
