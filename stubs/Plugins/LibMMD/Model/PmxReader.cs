// Stand-in for LibMMD's PMX reader (plugin stand-in): reads a PMX 2.0/2.1 model file (little-endian) from its
// header through its morphs: header and globals, model names, vertices, faces, textures and materials (read
// past), bones and morphs. Display frames, rigid bodies and joints, which come after, are not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace LibMMD.Model
{
    internal sealed class PmxReader
    {
        readonly BinaryReader m_Reader;
        Encoding m_Encoding;
        int m_AdditionalUv, m_VertexIndexSize, m_TextureIndexSize, m_MaterialIndexSize, m_BoneIndexSize, m_MorphIndexSize, m_RigidBodyIndexSize;

        PmxReader(BinaryReader reader) { m_Reader = reader; }

        public static MmdModel Read(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var reader = new BinaryReader(stream))
                return new PmxReader(reader).ReadModel();
        }

        MmdModel ReadModel()
        {
            byte[] magic = m_Reader.ReadBytes(4);
            if (magic.Length < 4 || magic[0] != 'P' || magic[1] != 'M' || magic[2] != 'X' || magic[3] != ' ')
                throw new FormatException("PMX: bad magic");
            float version = m_Reader.ReadSingle();
            if (version < 2.0f || version >= 2.2f) throw new FormatException("PMX: unsupported version " + version);
            int globals = m_Reader.ReadByte();
            byte[] g = m_Reader.ReadBytes(globals);
            if (g.Length < 8) throw new FormatException("PMX: " + globals + " globals, 8 needed");
            m_Encoding = g[0] == 0 ? Encoding.Unicode : g[0] == 1 ? Encoding.UTF8 : throw new FormatException("PMX: text encoding " + g[0]);
            m_AdditionalUv = g[1];
            m_VertexIndexSize = g[2];
            m_TextureIndexSize = g[3];
            m_MaterialIndexSize = g[4];
            m_BoneIndexSize = g[5];
            m_MorphIndexSize = g[6];
            m_RigidBodyIndexSize = g[7];

            var model = new MmdModel();
            model.Name = ReadText();
            ReadText();   // name in English
            ReadText();   // comment
            ReadText();   // comment, universal

            model.Vertices = new Vertex[ReadCount()];
            for (int i = 0; i < model.Vertices.Length; i++) model.Vertices[i] = ReadVertex();

            model.TriangleIndexes = new int[ReadCount()];
            for (int i = 0; i < model.TriangleIndexes.Length; i++) model.TriangleIndexes[i] = ReadVertexIndex();

            int textures = ReadCount();
            for (int i = 0; i < textures; i++) ReadText();

            int materials = ReadCount();
            for (int i = 0; i < materials; i++) SkipMaterial();

            model.Bones = new Bone[ReadCount()];
            for (int i = 0; i < model.Bones.Length; i++) model.Bones[i] = ReadBone();

            model.Morphs = new Morph[ReadCount()];
            for (int i = 0; i < model.Morphs.Length; i++) model.Morphs[i] = ReadMorph();
            return model;
        }

        int ReadCount()
        {
            int n = m_Reader.ReadInt32();
            if (n < 0) throw new FormatException("PMX: negative count");
            return n;
        }

        string ReadText()
        {
            int n = ReadCount();
            byte[] b = m_Reader.ReadBytes(n);
            if (b.Length < n) throw new EndOfStreamException();
            return m_Encoding.GetString(b);
        }

        Vector2 ReadVector2() => new Vector2(m_Reader.ReadSingle(), m_Reader.ReadSingle());
        Vector3 ReadVector3() => new Vector3(m_Reader.ReadSingle(), m_Reader.ReadSingle(), m_Reader.ReadSingle());
        Vector4 ReadVector4() => new Vector4(m_Reader.ReadSingle(), m_Reader.ReadSingle(), m_Reader.ReadSingle(), m_Reader.ReadSingle());

        // Vertex indices are unsigned for sizes 1 and 2; the other indices are signed, -1 meaning none.
        int ReadVertexIndex()
        {
            switch (m_VertexIndexSize)
            {
                case 1: return m_Reader.ReadByte();
                case 2: return m_Reader.ReadUInt16();
                case 4: return m_Reader.ReadInt32();
                default: throw new FormatException("PMX: vertex index size " + m_VertexIndexSize);
            }
        }

        int ReadIndex(int size)
        {
            switch (size)
            {
                case 1: return m_Reader.ReadSByte();
                case 2: return m_Reader.ReadInt16();
                case 4: return m_Reader.ReadInt32();
                default: throw new FormatException("PMX: index size " + size);
            }
        }

        Vertex ReadVertex()
        {
            var v = new Vertex { Coordinate = ReadVector3() };
            ReadVector3();                                         // normal
            ReadVector2();                                         // uv
            for (int i = 0; i < m_AdditionalUv; i++) ReadVector4();
            int deform = m_Reader.ReadByte();
            switch (deform)
            {
                case 0: ReadIndex(m_BoneIndexSize); break;                                   // BDEF1
                case 1: ReadIndex(m_BoneIndexSize); ReadIndex(m_BoneIndexSize); m_Reader.ReadSingle(); break;  // BDEF2
                case 2:                                                                      // BDEF4
                case 4:                                                                      // QDEF (2.1)
                    for (int i = 0; i < 4; i++) ReadIndex(m_BoneIndexSize);
                    for (int i = 0; i < 4; i++) m_Reader.ReadSingle();
                    break;
                case 3:                                                                      // SDEF
                    ReadIndex(m_BoneIndexSize); ReadIndex(m_BoneIndexSize); m_Reader.ReadSingle();
                    ReadVector3(); ReadVector3(); ReadVector3();
                    break;
                default: throw new FormatException("PMX: vertex deform type " + deform);
            }
            m_Reader.ReadSingle();                                 // edge scale
            return v;
        }

        void SkipMaterial()
        {
            ReadText(); ReadText();                                // names
            ReadVector4();                                         // diffuse
            ReadVector3(); m_Reader.ReadSingle();                  // specular, strength
            ReadVector3();                                         // ambient
            m_Reader.ReadByte();                                   // drawing flags
            ReadVector4(); m_Reader.ReadSingle();                  // edge colour, size
            ReadIndex(m_TextureIndexSize);                         // texture
            ReadIndex(m_TextureIndexSize);                         // environment texture
            m_Reader.ReadByte();                                   // environment blend mode
            int toonShared = m_Reader.ReadByte();
            if (toonShared == 0) ReadIndex(m_TextureIndexSize); else m_Reader.ReadByte();
            ReadText();                                            // memo
            m_Reader.ReadInt32();                                  // face count
        }

        const int BoneTailIsBone = 0x0001, BoneIk = 0x0020, BoneInheritRotation = 0x0100, BoneInheritTranslation = 0x0200,
            BoneFixedAxis = 0x0400, BoneLocalAxes = 0x0800, BoneExternalParent = 0x2000;

        Bone ReadBone()
        {
            var bone = new Bone { Name = ReadText() };
            ReadText();                                            // name in English
            bone.Position = ReadVector3();
            bone.ParentIndex = ReadIndex(m_BoneIndexSize);
            m_Reader.ReadInt32();                                  // layer
            int flags = m_Reader.ReadUInt16();
            if ((flags & BoneTailIsBone) != 0) ReadIndex(m_BoneIndexSize); else ReadVector3();
            if ((flags & (BoneInheritRotation | BoneInheritTranslation)) != 0) { ReadIndex(m_BoneIndexSize); m_Reader.ReadSingle(); }
            if ((flags & BoneFixedAxis) != 0) ReadVector3();
            if ((flags & BoneLocalAxes) != 0) { ReadVector3(); ReadVector3(); }
            if ((flags & BoneExternalParent) != 0) m_Reader.ReadInt32();
            if ((flags & BoneIk) != 0)
            {
                ReadIndex(m_BoneIndexSize);                        // target
                m_Reader.ReadInt32();                              // loop count
                m_Reader.ReadSingle();                             // limit angle
                int links = ReadCount();
                for (int i = 0; i < links; i++)
                {
                    ReadIndex(m_BoneIndexSize);
                    if (m_Reader.ReadByte() != 0) { ReadVector3(); ReadVector3(); }
                }
            }
            return bone;
        }

        Morph ReadMorph()
        {
            var morph = new Morph { Name = ReadText() };
            ReadText();                                            // name in English
            m_Reader.ReadByte();                                   // panel
            int type = m_Reader.ReadByte();
            if (type > (int)Morph.MorphType.MorphTypeImpulse) throw new FormatException("PMX: morph type " + type);
            morph.Type = (Morph.MorphType)type;
            int n = ReadCount();
            var data = new List<Morph.MorphData>();
            for (int i = 0; i < n; i++)
            {
                switch (morph.Type)
                {
                    case Morph.MorphType.MorphTypeGroup:
                        data.Add(new Morph.GroupMorph { MorphIndex = ReadIndex(m_MorphIndexSize), MorphRate = m_Reader.ReadSingle() });
                        break;
                    case Morph.MorphType.MorphTypeVertex:
                        data.Add(new Morph.VertexMorph { VertexIndex = ReadVertexIndex(), Offset = ReadVector3() });
                        break;
                    case Morph.MorphType.MorphTypeBone:
                        ReadIndex(m_BoneIndexSize); ReadVector3(); ReadVector4();
                        break;
                    case Morph.MorphType.MorphTypeMaterial:
                        ReadIndex(m_MaterialIndexSize); m_Reader.ReadByte();
                        m_Reader.ReadBytes(28 * 4);                // diffuse 4, specular 3+1, ambient 3, edge 4+1, tints 3×4
                        break;
                    case Morph.MorphType.MorphTypeFlip:
                        ReadIndex(m_MorphIndexSize); m_Reader.ReadSingle();
                        break;
                    case Morph.MorphType.MorphTypeImpulse:
                        ReadIndex(m_RigidBodyIndexSize); m_Reader.ReadByte(); ReadVector3(); ReadVector3();
                        break;
                    default:                                       // UV and additional UV morphs
                        ReadVertexIndex(); ReadVector4();
                        break;
                }
            }
            morph.MorphDatas = data.ToArray();
            return morph;
        }
    }
}
