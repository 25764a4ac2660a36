using System.Runtime.InteropServices;

using UnityEngine;

namespace RENMETIX
{
	/// <summary>
	/// One struct of shader constants in a constant buffer, bound under the name the shaders give
	/// the buffer. The struct's layout must match the shader's cbuffer.
	/// </summary>
	public sealed class ShaderConstantBuffer<T> where T : struct
	{
		private readonly int m_nameId;

		private readonly T[] m_data = new T[1];

		private ComputeBuffer m_buffer;

		public ShaderConstantBuffer(string name)
		{
			m_nameId = Shader.PropertyToID(name);
			m_buffer = new ComputeBuffer(1, Marshal.SizeOf<T>(), ComputeBufferType.Constant);
			m_buffer.name = name;
		}

		public void SetData(T data)
		{
			m_data[0] = data;
			m_buffer.SetData(m_data);
		}

		public void BindToComputeShader(ComputeShader shader)
		{
			shader.SetConstantBuffer(m_nameId, m_buffer, 0, m_buffer.stride);
		}

		public void BindToMaterial(Material material)
		{
			material.SetConstantBuffer(m_nameId, m_buffer, 0, m_buffer.stride);
		}

		public void BindToPropertyBlock(MaterialPropertyBlock propertyBlock)
		{
			propertyBlock.SetConstantBuffer(m_nameId, m_buffer, 0, m_buffer.stride);
		}

		/// <summary>
		/// Releases the buffer; the constants can't be set or bound after this.
		/// </summary>
		public void Cleanup()
		{
			m_buffer?.Release();
			m_buffer = null;
		}

		public static explicit operator ComputeBuffer(ShaderConstantBuffer<T> constantBuffer)
		{
			return constantBuffer.m_buffer;
		}
	}
}
