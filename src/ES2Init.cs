/*
 * Registers a serializer for each supported Unity and primitive type by building a Type-to-ES2Type
 * table and installing it as ES2TypeManager.types. ExecuteInEditMode makes Awake run this in the
 * editor as well as in play mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class ES2Init:MonoBehaviour {
	public void Awake() { Init (); }

	/// <summary>
	/// Being static, this can run without a component. Each call builds a new dictionary and
	/// replaces the whole table, so nothing from an earlier call survives.
	/// </summary>
	public static void Init() {
		Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>();
		types[typeof(Vector2)] = new ES2_Vector2();
		types[typeof(Vector3)] = new ES2_Vector3();
		types[typeof(Vector4)] = new ES2_Vector4();
		types[typeof(Texture2D)] = new ES2_Texture2D();
		types[typeof(Quaternion)] = new ES2_Quaternion();
		types[typeof(Mesh)] = new ES2_Mesh();
		types[typeof(Color)] = new ES2_Color();
		types[typeof(Color32)] = new ES2_Color32();
		types[typeof(Material)] = new ES2_Material();
		types[typeof(Rect)] = new ES2_Rect();
		types[typeof(Bounds)] = new ES2_Bounds();
		types[typeof(Transform)] = new ES2_Transform();
		types[typeof(BoxCollider)] = new ES2_BoxCollider();
		types[typeof(CapsuleCollider)] = new ES2_CapsuleCollider();
		types[typeof(SphereCollider)] = new ES2_SphereCollider();
		types[typeof(MeshCollider)] = new ES2_MeshCollider();
		types[typeof(bool)] = new ES2_bool();
		types[typeof(byte)] = new ES2_byte();
		types[typeof(char)] = new ES2_char();
		types[typeof(decimal)] = new ES2_decimal();
		types[typeof(double)] = new ES2_double();
		types[typeof(float)] = new ES2_float();
		types[typeof(int)] = new ES2_int();
		types[typeof(long)] = new ES2_long();
		types[typeof(short)] = new ES2_short();
		types[typeof(string)] = new ES2_string();
		types[typeof(uint)] = new ES2_uint();
		types[typeof(ulong)] = new ES2_ulong();
		types[typeof(ushort)] = new ES2_ushort();
		// A single entry keyed by the Enum base type, not one per concrete enum type.
		types[typeof(Enum)] = new ES2_Enum();
		types[typeof(Matrix4x4)] = new ES2_Matrix4x4();
		types[typeof(BoneWeight)] = new ES2_BoneWeight();
		types[typeof(SkinnedMeshRenderer)] = new ES2_SkinnedMeshRenderer();
		types[typeof(sbyte)] = new ES2_sbyte();
		types[typeof(Sprite)] = new ES2_Sprite();
		ES2TypeManager.types = types;
	}
}
