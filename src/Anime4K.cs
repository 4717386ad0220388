/*
 * Upscales a texture by running it through a fixed chain of shader passes on one material, then
 * returns one of two alternating output textures. The constructor allocates every render texture
 * up front at 1x, 2x or 4x the given size. Upscale does a preprocessing pass, then one or two
 * doubling stages, a final pass and a copy. Each stage (UpScaleUnit) reads its input from the last
 * element of one array and writes its result to the last element of another. Intermediate results
 * reach later passes by being bound as material textures (_LumanNTex, _MMKernelTex), so the order
 * of Blit and SetTexture calls matters.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering;

public class Anime4K
{
    Material m_Material;
    RenderTexture[] m_TempX1Texs;
    RenderTexture[] m_TempX2Texs;
    RenderTexture[] m_TempX4Texs;
    RenderTexture[] m_OutputTexs;
    int m_curOutputIndex;

    public RenderTexture[] m_TempX2Texs2k;
    public RenderTexture[] m_OutputTexs2k;
    public int width;
    public int height;

    public Anime4K(int width, int height, bool scaleTo4k = true)
    {
        this.width = width;
        this.height = height;
        m_Material = new Material(Shader.Find("Hidden/Anime4K"));

        // Eleven source-size buffers: index 10 holds the preprocessed input, and indices 0 to 9
        // hold the per-pass results of the first stage.
        m_TempX1Texs = new RenderTexture[11];
        for (int i = 0; i < m_TempX1Texs.Length; i++)
        {
            m_TempX1Texs[i] = RenderTexture.GetTemporary(width, height, 0, GraphicsFormat.R8G8B8A8_UNorm);
        }

        // Also eleven, because this array is both the output of the first stage and the input of
        // the second, which writes indices 0 to 9 and reads index 10.
        m_TempX2Texs = new RenderTexture[11];
        for (int i = 0; i < m_TempX2Texs.Length; i++)
        {
            m_TempX2Texs[i] = RenderTexture.GetTemporary(width * 2, height * 2, 0, GraphicsFormat.R8G8B8A8_UNorm);
        }

        // Four 4x buffers are the minimum UpScaleUnit's outputs need: 0 and 1 for scratch, 2 and 3
        // for alternating intermediate results, with the stage result ending in 3.
        m_TempX4Texs = new RenderTexture[4];
        for (int i = 0; i < m_TempX4Texs.Length; i++)
        {
            m_TempX4Texs[i] = RenderTexture.GetTemporary(width * 4, height * 4, 0, GraphicsFormat.R8G8B8A8_UNorm);
        }

        // Two outputs alternate, so the texture returned by one call is not overwritten by the
        // next call.
        m_OutputTexs = new RenderTexture[2];
        for (int i = 0; i < m_OutputTexs.Length; i++)
        {
            m_OutputTexs[i] = RenderTexture.GetTemporary(width * 4, height * 4, 0, GraphicsFormat.R8G8B8A8_UNorm);
        }

        // The 2k arrays exist only when the constructor was given false, and only Upscale's false
        // branch reads them.
        if (!scaleTo4k)
        {
            m_TempX2Texs2k = new RenderTexture[4];
            for (int i = 0; i < m_TempX2Texs2k.Length; i++)
            {
                m_TempX2Texs2k[i] = RenderTexture.GetTemporary(width * 2, height * 2, 0, GraphicsFormat.R8G8B8A8_UNorm);
            }
            m_OutputTexs2k = new RenderTexture[2];
            for (int i = 0; i < m_OutputTexs.Length; i++)
            {
                m_OutputTexs2k[i] = RenderTexture.GetTemporary(width * 2, height * 2, 0, GraphicsFormat.R8G8B8A8_UNorm);
            }
        }


        // Starts at 1 so the first Upscale toggles it to 0 and writes the first output.
        m_curOutputIndex = 1;
    }


    public RenderTexture Upscale(Texture source, bool scaleTo4k = true)
    {
        // Pass 27 writes into index 10, the last element, which is where UpScaleUnit reads its
        // input.
        Graphics.Blit(source, m_TempX1Texs[10], m_Material, 27);

        if (scaleTo4k)
        {
            UpScaleUnit(m_TempX1Texs, m_TempX2Texs);
            // The first stage's result sits in m_TempX2Texs[10], the same last-element slot the
            // second stage reads as input.
            UpScaleUnit(m_TempX2Texs, m_TempX4Texs);


            // Pass 28 is a finishing pass from the stage result in index 3 into index 2.
            Graphics.Blit(m_TempX4Texs[3], m_TempX4Texs[2], m_Material, 28);
            // Toggles 1 to 0 to 1, so consecutive calls return different textures.
            m_curOutputIndex = (m_curOutputIndex + 1) % 2;
            // Plain copy with no material, so the returned texture is separate from the scratch
            // buffers reused on the next call.
            Graphics.Blit(m_TempX4Texs[2], m_OutputTexs[m_curOutputIndex]);
            return m_OutputTexs[m_curOutputIndex];
        }
        else
        {
            UpScaleUnit(m_TempX1Texs, m_TempX2Texs2k);
            Graphics.Blit(m_TempX2Texs2k[3], m_TempX2Texs2k[2], m_Material, 28);
            m_curOutputIndex = (m_curOutputIndex + 1) % 2;
            Graphics.Blit(m_TempX2Texs2k[2], m_OutputTexs2k[m_curOutputIndex]);
            return m_OutputTexs2k[m_curOutputIndex];
        }
    }



    private void UpScaleUnit(RenderTexture[] inTexs, RenderTexture[] outTexs)
    {
        // The last index of each array is the stage's input (inTexs) and final output (outTexs);
        // inTexs needs at least 11 elements so the loop's writes to 0 to 9 never overwrite the
        // input.
        int x1tempCount = inTexs.Length - 1;
        int x4tempCount = outTexs.Length - 1;

        // Pass 0 seeds inTexs[0], and each loop pass i reads the previous result and binds its own
        // as _Luman{i}Tex for later passes.
        Graphics.Blit(inTexs[x1tempCount], inTexs[0], m_Material, 0);
        for (int i = 1; i < 10; i++)
        {
            Graphics.Blit(inTexs[i - 1], inTexs[i], m_Material, i);
            m_Material.SetTexture("_Luman" + i + "Tex", inTexs[i]);
        }

        // Runs after the loop because pass 1 reads inTexs[0]; pass 10 then overwrites that slot
        // with a fresh result and binds it as _Luman0Tex.
        Graphics.Blit(inTexs[x1tempCount], inTexs[0], m_Material, 10);
        m_Material.SetTexture("_Luman0Tex", inTexs[0]);
        //CreateEdgeMask
        Graphics.Blit(inTexs[x1tempCount], outTexs[x4tempCount - 1], m_Material, 11);



        //Pass1
        Graphics.Blit(outTexs[x4tempCount - 1], outTexs[0], m_Material, 12);
        // Pass 13's result is bound as _MMKernelTex before pass 14 so that pass 14 can sample it;
        // pass 14 then writes to the last element.
        Graphics.Blit(outTexs[0], outTexs[1], m_Material, 13);
        m_Material.SetTexture("_MMKernelTex", outTexs[1]);
        Graphics.Blit(outTexs[x4tempCount - 1], outTexs[x4tempCount], m_Material, 14);


        //Pass2
        Graphics.Blit(outTexs[x4tempCount], outTexs[0], m_Material, 15);
        m_Material.SetTexture("_MMKernelTex", outTexs[0]);
        // Pass 16 reads the kernel bound from pass 15, and its result in outTexs[1] seeds passes
        // 17 and 18.
        Graphics.Blit(outTexs[x4tempCount], outTexs[1], m_Material, 16);

        Graphics.Blit(outTexs[1], outTexs[0], m_Material, 17);
        Graphics.Blit(outTexs[0], outTexs[1], m_Material, 18);
        m_Material.SetTexture("_MMKernelTex", outTexs[1]);
        // Writes to last-1, freeing the last element for the stage's final result.
        Graphics.Blit(outTexs[x4tempCount], outTexs[x4tempCount - 1], m_Material, 19);

        //Pass3
        Graphics.Blit(outTexs[x4tempCount - 1], outTexs[0], m_Material, 20);
        // Passes 21 to 25 ping-pong between outTexs[0] and outTexs[1], leaving the result in
        // outTexs[1].
        Graphics.Blit(outTexs[0], outTexs[1], m_Material, 21);
        Graphics.Blit(outTexs[1], outTexs[0], m_Material, 22);
        Graphics.Blit(outTexs[0], outTexs[1], m_Material, 23);
        Graphics.Blit(outTexs[1], outTexs[0], m_Material, 24);
        Graphics.Blit(outTexs[0], outTexs[1], m_Material, 25);
        m_Material.SetTexture("_MMKernelTex", outTexs[1]);
        // Pass 26 writes the stage result to the last element, the slot Upscale or the next stage
        // reads.
        Graphics.Blit(outTexs[x4tempCount - 1], outTexs[x4tempCount], m_Material, 26);

    }
}
