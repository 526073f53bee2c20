/*
 * Base type for byte-serializable messages that carry a primitive identifier.
 */
namespace Common
{
    public abstract class Primitive : ByteSerializable
    {
        //プリミティブ識別子
        public PrimitiveID PrimID;
    }
}
