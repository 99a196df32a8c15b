// Stands in for Managed DirectX: D3DX loading and saving of X files. Text X files are read
// (frames, meshes with texture coordinates and materials, animation set names and lengths);
// binary and compressed ones are not.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A data object of a text X file: its template name, its own name, its numbers and strings, its child objects and references.</summary>
	internal sealed class XFileNode
	{
		public string Template;
		public string Name = "";
		public List<string> Data = new List<string>();
		public List<XFileNode> Children = new List<XFileNode>();
		public List<string> References = new List<string>();

		public IEnumerable<XFileNode> ChildrenOf(string template)
		{
			foreach (XFileNode child in Children)
				if (child.Template == template)
					yield return child;
		}

		public float Float(int index)
		{
			return float.Parse(Data[index], NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public int Int(int index)
		{
			return (int)double.Parse(Data[index], NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>Reads the top-level data objects of a text X file (templates are skipped).</summary>
		public static List<XFileNode> Read(Stream stream)
		{
			string text = new StreamReader(stream, Encoding.ASCII).ReadToEnd();
			if (!text.StartsWith("xof ") || text.Length < 16)
				throw new InvalidMeshException("Not an X file.");
			// In this stub a binary or compressed file ends in InvalidMeshException, whereas D3DX
			// reads text, binary and compressed X files alike.
			if (text.Substring(8, 4) != "txt ")
				throw new InvalidMeshException("Only text X files are read.");
			List<string> tokens = Tokenize(text.Substring(16));
			int position = 0;
			XFileNode root = new XFileNode();
			ReadBody(tokens, ref position, root);
			return root.Children;
		}

		static List<string> Tokenize(string text)
		{
			List<string> tokens = new List<string>();
			for (int i = 0; i < text.Length; )
			{
				char c = text[i];
				if (char.IsWhiteSpace(c) || c == ';' || c == ',')
					i++;
				else if (c == '#' || (c == '/' && i + 1 < text.Length && text[i + 1] == '/'))
					while (i < text.Length && text[i] != '\n')
						i++;
				else if (c == '{' || c == '}')
				{
					tokens.Add(c.ToString());
					i++;
				}
				else if (c == '"')
				{
					int end = text.IndexOf('"', i + 1);
					if (end < 0)
						end = text.Length;
					tokens.Add(text.Substring(i, end - i));
					i = end + 1;
				}
				else
				{
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]) && ";,{}\"".IndexOf(text[i]) < 0)
						i++;
					tokens.Add(text.Substring(start, i - start));
				}
			}
			return tokens;
		}

		static bool IsData(string token)
		{
			char c = token[0];
			return c == '"' || char.IsDigit(c) || c == '-' || c == '+' || c == '.';
		}

		/// <summary>Reads data, child objects and references up to the closing brace of <paramref name="node"/>.</summary>
		static void ReadBody(List<string> tokens, ref int position, XFileNode node)
		{
			while (position < tokens.Count)
			{
				string token = tokens[position++];
				if (token == "}")
					return;
				if (token == "{")
				{
					// A reference to a named object: { Name }.
					if (position < tokens.Count && tokens[position] != "}")
						node.References.Add(tokens[position++]);
					if (position < tokens.Count && tokens[position] == "}")
						position++;
					continue;
				}
				// An object starts with its template name, an optional name of its own and a brace;
				// any other token is data.
				bool named = position + 1 < tokens.Count && tokens[position] != "{" && tokens[position + 1] == "{";
				if (IsData(token) || !(named || (position < tokens.Count && tokens[position] == "{")))
				{
					node.Data.Add(token[0] == '"' ? token.Substring(1) : token);
					continue;
				}
				XFileNode child = new XFileNode();
				child.Template = token;
				if (named)
					child.Name = tokens[position++];
				position++;
				ReadBody(tokens, ref position, child);
				if (child.Template != "template")
					node.Children.Add(child);
			}
		}

		public static Guid TypeOf(string template)
		{
			switch (template)
			{
				case "Frame": return XFileGuid.Frame;
				case "Mesh": return XFileGuid.Mesh;
				case "AnimationSet": return XFileGuid.AnimationSet;
				default: return Guid.Empty;
			}
		}
	}

	/// <summary>The identifiers of the standard X file templates.</summary>
	public static class XFileGuid
	{
		public static readonly Guid Frame = new Guid("3d82ab46-62da-11cf-ab39-0020af71e433");
		public static readonly Guid Mesh = new Guid("3d82ab44-62da-11cf-ab39-0020af71e433");
		public static readonly Guid AnimationSet = new Guid("3d82ab50-62da-11cf-ab39-0020af71e433");
	}

	/// <summary>Opens X files.</summary>
	public class XFileManager
	{
		/// <summary>The standard templates are always known to the stand-in's reader.</summary>
		public void RegisterDefaultTemplates()
		{
		}

		public XFile FromFile(string fileName)
		{
			using (Stream stream = File.OpenRead(fileName))
				return FromStream(stream);
		}

		public XFile FromStream(Stream stream)
		{
			return new XFile(XFileNode.Read(stream));
		}
	}

	/// <summary>The top-level data objects of an X file.</summary>
	public class XFile : IDisposable
	{
		List<XFileNode> nodes;

		internal XFile(List<XFileNode> nodes)
		{
			this.nodes = nodes;
		}

		public int NumberChildren
		{
			get { return nodes.Count; }
		}

		public XFileData GetChild(int index)
		{
			return new XFileData(nodes[index]);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A data object of an X file.</summary>
	public class XFileData : IDisposable
	{
		XFileNode node;

		internal XFileData(XFileNode node)
		{
			this.node = node;
		}

		/// <summary>The identifier of the object's template (empty for templates the stand-in does not know).</summary>
		public Guid Type
		{
			get { return XFileNode.TypeOf(node.Template); }
		}

		public string Name
		{
			get { return node.Name; }
		}

		public void Dispose()
		{
		}
	}

	public partial class Mesh
	{
		public static Mesh FromFile(string filename, MeshFlags options, Device device, out GraphicsStream adjacency, out ExtendedMaterial[] materials)
		{
			using (Stream stream = File.OpenRead(filename))
				return FromStream(stream, options, device, out adjacency, out materials);
		}

		/// <summary>All meshes of the file as one, placed by their frames' transforms.</summary>
		public static Mesh FromStream(Stream stream, MeshFlags options, Device device, out GraphicsStream adjacency, out ExtendedMaterial[] materials)
		{
			List<XFileNode> nodes = XFileNode.Read(stream);
			Dictionary<string, XFileNode> named = Named(nodes);
			MeshBuilder builder = new MeshBuilder();
			foreach (XFileNode node in nodes)
				Collect(node, Matrix.Identity, builder, named);
			Mesh mesh = builder.Build(options, device, out materials);
			adjacency = AdjacencyStream(mesh);
			return mesh;
		}

		static void Collect(XFileNode node, Matrix transform, MeshBuilder builder, Dictionary<string, XFileNode> named)
		{
			if (node.Template == "Mesh")
				builder.Add(node, transform, named);
			else if (node.Template == "Frame")
			{
				Matrix frameTransform = FrameTransform(node) * transform;
				foreach (XFileNode child in node.Children)
					Collect(child, frameTransform, builder, named);
			}
		}

		static Dictionary<string, XFileNode> Named(List<XFileNode> nodes)
		{
			Dictionary<string, XFileNode> named = new Dictionary<string, XFileNode>();
			foreach (XFileNode node in nodes)
				if (node.Name.Length > 0)
					named[node.Name] = node;
			return named;
		}

		static Matrix FrameTransform(XFileNode frame)
		{
			foreach (XFileNode m in frame.ChildrenOf("FrameTransformMatrix"))
				if (m.Data.Count >= 16)
				{
					Matrix r = new Matrix();
					r.M11 = m.Float(0); r.M12 = m.Float(1); r.M13 = m.Float(2); r.M14 = m.Float(3);
					r.M21 = m.Float(4); r.M22 = m.Float(5); r.M23 = m.Float(6); r.M24 = m.Float(7);
					r.M31 = m.Float(8); r.M32 = m.Float(9); r.M33 = m.Float(10); r.M34 = m.Float(11);
					r.M41 = m.Float(12); r.M42 = m.Float(13); r.M43 = m.Float(14); r.M44 = m.Float(15);
					return r;
				}
			return Matrix.Identity;
		}

		static GraphicsStream AdjacencyStream(Mesh mesh)
		{
			int[] adjacency = new int[mesh.NumberFaces * 3];
			mesh.GenerateAdjacency(0, adjacency);
			ResourceMemory memory = new ResourceMemory(adjacency.Length * 4);
			System.Runtime.InteropServices.Marshal.Copy(adjacency, 0, memory.Data, adjacency.Length);
			return new GraphicsStream(memory.Data, memory.Size, true, true, memory);
		}

		public static AnimationRootFrame LoadHierarchyFromFile(string filename, MeshFlags options, Device device, AllocateHierarchy allocHierarchy, LoadUserData userDataLoader)
		{
			using (Stream stream = File.OpenRead(filename))
				return LoadHierarchy(stream, options, device, allocHierarchy, userDataLoader);
		}

		/// <summary>Builds the frame tree through <paramref name="allocHierarchy"/> (one root frame; several top-level frames become its children) and an animation controller holding the file's animation sets.</summary>
		public static AnimationRootFrame LoadHierarchy(Stream stream, MeshFlags options, Device device, AllocateHierarchy allocHierarchy, LoadUserData userDataLoader)
		{
			List<XFileNode> nodes = XFileNode.Read(stream);
			Dictionary<string, XFileNode> named = Named(nodes);
			List<XFileNode> frames = new List<XFileNode>();
			List<AnimationSet> sets = new List<AnimationSet>();
			double ticksPerSecond = 4800;
			foreach (XFileNode node in nodes)
				if (node.Template == "AnimTicksPerSecond" && node.Data.Count > 0)
					ticksPerSecond = node.Int(0);
			foreach (XFileNode node in nodes)
			{
				if (node.Template == "Frame" || node.Template == "Mesh")
					frames.Add(node);
				else if (node.Template == "AnimationSet")
					sets.Add(new AnimationSet(node.Name, LastKeyTime(node) / ticksPerSecond));
				else if (userDataLoader != null && node.Template != "Material" && node.Template != "AnimTicksPerSecond")
					userDataLoader.LoadTopLevelData(new XFileData(node));
			}
			Frame root;
			if (frames.Count == 1 && frames[0].Template == "Frame")
				root = LoadFrame(frames[0], options, device, allocHierarchy, named);
			else
			{
				root = allocHierarchy.CreateFrame("");
				root.TransformationMatrix = Matrix.Identity;
				AddChildren(root, frames, options, device, allocHierarchy, named);
			}
			return new AnimationRootFrame(root, new AnimationController(sets.ToArray()));
		}

		static Frame LoadFrame(XFileNode node, MeshFlags options, Device device, AllocateHierarchy allocHierarchy, Dictionary<string, XFileNode> named)
		{
			Frame frame = allocHierarchy.CreateFrame(node.Name);
			frame.TransformationMatrix = FrameTransform(node);
			AddChildren(frame, node.Children, options, device, allocHierarchy, named);
			return frame;
		}

		static void AddChildren(Frame frame, List<XFileNode> children, MeshFlags options, Device device, AllocateHierarchy allocHierarchy, Dictionary<string, XFileNode> named)
		{
			Frame lastChild = null;
			MeshContainer lastContainer = null;
			foreach (XFileNode child in children)
			{
				if (child.Template == "Frame")
				{
					Frame f = LoadFrame(child, options, device, allocHierarchy, named);
					if (lastChild == null)
						frame.FrameFirstChild = f;
					else
						lastChild.FrameSibling = f;
					lastChild = f;
				}
				else if (child.Template == "Mesh")
				{
					MeshBuilder builder = new MeshBuilder();
					builder.Add(child, Matrix.Identity, named);
					ExtendedMaterial[] materials;
					MeshData data = new MeshData();
					data.Mesh = builder.Build(options, device, out materials);
					// This stub always passes null skin information, whereas D3DX passes skin
					// information for meshes that carry skin weights.
					MeshContainer container = allocHierarchy.CreateMeshContainer(child.Name, data, materials, null, AdjacencyStream(data.Mesh), null);
					if (container == null)
						continue;
					if (lastContainer == null)
						frame.MeshContainer = container;
					else
						lastContainer.NextContainer = container;
					lastContainer = container;
				}
			}
		}

		static double LastKeyTime(XFileNode set)
		{
			double last = 0;
			foreach (XFileNode animation in set.ChildrenOf("Animation"))
				foreach (XFileNode key in animation.ChildrenOf("AnimationKey"))
				{
					// keyType; nKeys; then each key: time; nValues; values...
					int keys = key.Data.Count > 1 ? key.Int(1) : 0;
					for (int k = 0, i = 2; k < keys && i + 1 < key.Data.Count; k++)
					{
						last = Math.Max(last, key.Int(i));
						i += 2 + key.Int(i + 1);
					}
				}
			return last;
		}

		/// <summary>Writes the mesh as a text X file (whatever <paramref name="format"/> asks for): positions, faces, normals and texture coordinates where the vertex format has them, and the materials by attribute id.</summary>
		public unsafe void Save(string filename, int[] adjacency, ExtendedMaterial[] materials, XFileFormat format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			int stride = VertexInformation.GetFormatSize(vertexFormat);
			int normalOffset = VertexInformation.ElementOffset(vertexFormat, DeclarationUsage.Normal, 0);
			int textureOffset = VertexInformation.ElementOffset(vertexFormat, DeclarationUsage.TextureCoordinate, 0);
			byte* data = (byte*)vertexBuffer.memory.Data;
			StringBuilder x = new StringBuilder("xof 0303txt 0032\n\nMesh {\n");
			x.AppendFormat(c, " {0};\n", NumberVertices);
			for (int i = 0; i < NumberVertices; i++)
			{
				Vector3 p = Position(i);
				x.AppendFormat(c, " {0:R};{1:R};{2:R};{3}\n", p.X, p.Y, p.Z, i + 1 < NumberVertices ? "," : ";");
			}
			x.AppendFormat(c, " {0};\n", NumberFaces);
			for (int f = 0; f < NumberFaces; f++)
				x.AppendFormat(c, " 3;{0},{1},{2};{3}\n", indexBuffer[f * 3], indexBuffer[f * 3 + 1], indexBuffer[f * 3 + 2], f + 1 < NumberFaces ? "," : ";");
			if (normalOffset >= 0)
			{
				x.AppendFormat(c, " MeshNormals {{\n  {0};\n", NumberVertices);
				for (int i = 0; i < NumberVertices; i++)
				{
					Vector3 n = *(Vector3*)(data + i * stride + normalOffset);
					x.AppendFormat(c, "  {0:R};{1:R};{2:R};{3}\n", n.X, n.Y, n.Z, i + 1 < NumberVertices ? "," : ";");
				}
				x.AppendFormat(c, "  {0};\n", NumberFaces);
				for (int f = 0; f < NumberFaces; f++)
					x.AppendFormat(c, "  3;{0},{1},{2};{3}\n", indexBuffer[f * 3], indexBuffer[f * 3 + 1], indexBuffer[f * 3 + 2], f + 1 < NumberFaces ? "," : ";");
				x.Append(" }\n");
			}
			if (textureOffset >= 0)
			{
				x.AppendFormat(c, " MeshTextureCoords {{\n  {0};\n", NumberVertices);
				for (int i = 0; i < NumberVertices; i++)
				{
					float* t = (float*)(data + i * stride + textureOffset);
					x.AppendFormat(c, "  {0:R};{1:R};{2}\n", t[0], t[1], i + 1 < NumberVertices ? "," : ";");
				}
				x.Append(" }\n");
			}
			if (materials != null && materials.Length > 0)
			{
				x.AppendFormat(c, " MeshMaterialList {{\n  {0};\n  {1};\n", materials.Length, NumberFaces);
				for (int f = 0; f < NumberFaces; f++)
					x.AppendFormat(c, "  {0}{1}\n", attributes[f], f + 1 < NumberFaces ? "," : ";");
				foreach (ExtendedMaterial m in materials)
				{
					Material d = m.Material3D;
					x.AppendFormat(c, "  Material {{\n   {0:R};{1:R};{2:R};{3:R};;\n   {4:R};\n   {5:R};{6:R};{7:R};;\n   {8:R};{9:R};{10:R};;\n",
						d.DiffuseColor.Red, d.DiffuseColor.Green, d.DiffuseColor.Blue, d.DiffuseColor.Alpha, d.SpecularSharpness,
						d.SpecularColor.Red, d.SpecularColor.Green, d.SpecularColor.Blue,
						d.EmissiveColor.Red, d.EmissiveColor.Green, d.EmissiveColor.Blue);
					if (!string.IsNullOrEmpty(m.TextureFilename))
						x.AppendFormat(c, "   TextureFilename {{\n    \"{0}\";\n   }}\n", m.TextureFilename.Replace("\\", "\\\\"));
					x.Append("  }\n");
				}
				x.Append(" }\n");
			}
			x.Append("}\n");
			File.WriteAllText(filename, x.ToString(), Encoding.ASCII);
		}
	}

	/// <summary>Gathers the triangles, texture coordinates and materials of X file meshes into one mesh.</summary>
	internal sealed class MeshBuilder
	{
		List<Vector3> positions = new List<Vector3>();
		List<Vector2> textureCoordinates = new List<Vector2>();
		List<int> indices = new List<int>();
		List<int> attributes = new List<int>();
		List<ExtendedMaterial> materials = new List<ExtendedMaterial>();
		bool textured;

		public void Add(XFileNode mesh, Matrix transform, Dictionary<string, XFileNode> named)
		{
			int baseVertex = positions.Count;
			int vertexCount = mesh.Int(0);
			for (int i = 0; i < vertexCount; i++)
				positions.Add(Vector3.TransformCoordinate(new Vector3(mesh.Float(1 + i * 3), mesh.Float(2 + i * 3), mesh.Float(3 + i * 3)), transform));
			Vector2[] uv = new Vector2[vertexCount];
			foreach (XFileNode coordinates in mesh.ChildrenOf("MeshTextureCoords"))
			{
				textured = true;
				for (int i = 0; i < Math.Min(vertexCount, coordinates.Int(0)); i++)
					uv[i] = new Vector2(coordinates.Float(1 + i * 2), coordinates.Float(2 + i * 2));
			}
			textureCoordinates.AddRange(uv);

			int position = 1 + vertexCount * 3;
			int faceCount = mesh.Int(position++);
			int[] faceMaterial = new int[faceCount];
			int baseMaterial = materials.Count;
			bool listed = false;
			foreach (XFileNode list in mesh.ChildrenOf("MeshMaterialList"))
			{
				int indexCount = list.Int(1);
				for (int f = 0; f < faceCount; f++)
					faceMaterial[f] = indexCount == 0 ? 0 : list.Int(2 + Math.Min(f, indexCount - 1));
				foreach (XFileNode material in list.ChildrenOf("Material"))
					materials.Add(Material(material));
				foreach (string reference in list.References)
				{
					XFileNode material;
					if (named.TryGetValue(reference, out material))
						materials.Add(Material(material));
				}
				listed = materials.Count > baseMaterial;
			}
			if (!listed)
			{
				// A mesh without materials is drawn in white.
				ExtendedMaterial white = new ExtendedMaterial();
				white.Material3D.DiffuseColor = new ColorValue(1, 1, 1, 1);
				materials.Add(white);
				faceMaterial = new int[faceCount];
			}
			for (int f = 0; f < faceCount; f++)
			{
				int corners = mesh.Int(position++);
				int first = mesh.Int(position);
				for (int k = 1; k + 1 < corners; k++)
				{
					indices.Add(baseVertex + first);
					indices.Add(baseVertex + mesh.Int(position + k));
					indices.Add(baseVertex + mesh.Int(position + k + 1));
					attributes.Add(baseMaterial + faceMaterial[f]);
				}
				position += corners;
			}
		}

		static ExtendedMaterial Material(XFileNode node)
		{
			ExtendedMaterial m = new ExtendedMaterial();
			Material d = new Material();
			d.DiffuseColor = new ColorValue(node.Float(0), node.Float(1), node.Float(2), node.Float(3));
			d.SpecularSharpness = node.Float(4);
			d.SpecularColor = new ColorValue(node.Float(5), node.Float(6), node.Float(7), 1);
			d.EmissiveColor = new ColorValue(node.Float(8), node.Float(9), node.Float(10), 1);
			m.Material3D = d;
			foreach (XFileNode texture in node.ChildrenOf("TextureFilename"))
				if (texture.Data.Count > 0)
					m.TextureFilename = texture.Data[0].Replace("\\\\", "\\");
			return m;
		}

		/// <summary>The mesh in Position | Normal (| Texture1) format, normals computed from the faces.</summary>
		public unsafe Mesh Build(MeshFlags options, Device device, out ExtendedMaterial[] meshMaterials)
		{
			if (positions.Count == 0 || indices.Count == 0)
				throw new InvalidMeshException("The X file holds no mesh.");
			// Any MeshNormals in the file are ignored here, and the normals are always recomputed.
			// D3DX keeps the normals the file gives.
			VertexFormats format = VertexFormats.Position | VertexFormats.Normal | (textured ? VertexFormats.Texture1 : 0);
			if (positions.Count > ushort.MaxValue)
				options |= MeshFlags.Use32Bit;
			Mesh mesh = new Mesh(indices.Count / 3, positions.Count, options, format, device);
			int stride = VertexInformation.GetFormatSize(format);
			byte* data = (byte*)mesh.vertexBuffer.memory.Data;
			for (int i = 0; i < positions.Count; i++)
			{
				*(Vector3*)(data + i * stride) = positions[i];
				if (textured)
					*(Vector2*)(data + i * stride + 24) = textureCoordinates[i];
			}
			for (int i = 0; i < indices.Count; i++)
				mesh.indexBuffer[i] = indices[i];
			attributes.CopyTo(mesh.attributes);
			mesh.ComputeNormals();
			meshMaterials = materials.ToArray();
			return mesh;
		}
	}
}
