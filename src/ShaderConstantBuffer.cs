using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// One struct of shader constants in a constant buffer, bound by name to compute shaders,
/// materials and property blocks. SetData replaces the whole struct.
/// </summary>
public sealed class ShaderConstantBuffer<T> where T : struct
{
    private readonly int nameId;
    private readonly ComputeBuffer buffer;
    private readonly T[] data = new T[1];

    public ShaderConstantBuffer(string name)
    {
        nameId = Shader.PropertyToID(name);
        buffer = new ComputeBuffer(1, Marshal.SizeOf<T>(), ComputeBufferType.Constant);
    }

    public void SetData(T value)
    {
        data[0] = value;
        buffer.SetData(data);
    }

    public void BindToComputeShader(ComputeShader shader)
    {
        shader.SetConstantBuffer(nameId, buffer, 0, buffer.stride);
    }

    public void BindToMaterial(Material material)
    {
        material.SetConstantBuffer(nameId, buffer, 0, buffer.stride);
    }

    public void BindToPropertyBlock(MaterialPropertyBlock propertyBlock)
    {
        propertyBlock.SetConstantBuffer(nameId, buffer, 0, buffer.stride);
    }

    public void Cleanup()
    {
        buffer.Release();
    }

    public static explicit operator ComputeBuffer(ShaderConstantBuffer<T> constantBuffer) => constantBuffer.buffer;
}
