/*
 * Serializes a Sprite as texture, rect, pivot, pixels-per-unit and name, then rebuilds it with
 * Sprite.Create from those fields.
 */
using UnityEngine;
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public sealed class ES2_Sprite:ES2Type{
    public ES2_Sprite():base(typeof(Sprite)){ key = 31; }
    public override void Write(object data, ES2Writer writer){
        Sprite sprite = (Sprite)data;
        writer.Write(sprite.texture);
        writer.Write(sprite.rect);
        //Compute pivot px,py normalized coords from bounds center
        float px = 0.5f-sprite.bounds.center.x/sprite.bounds.extents.x/2.0f;
        float py = 0.5f-sprite.bounds.center.y/sprite.bounds.extents.y/2.0f;
        writer.Write(new Vector2(px, py));
        writer.Write(sprite.textureRect.width / sprite.bounds.size.x);
        writer.Write(sprite.name);
    }

    public override object Read(ES2Reader reader){
        // C# evaluates arguments left to right, so these reads follow the write order.
        Sprite sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
        sprite.name = reader.Read<string>();
        return sprite;
    }
}
