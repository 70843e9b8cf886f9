/*
 * Animates a sheen by writing values into the vertex colors of a UI graphic. Each frame Update
 * marks the vertices dirty and advances m_scroll, wrapping it every 1 + m_delay units.
 * ModifyVertices writes a phase from m_scroll and each vertex's corner into the red and green
 * channels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
  [AddComponentMenu("UI/Effects/PTImageSheen", 14)]
  public class PTImageSheen : BaseVertexEffect
  {
    public float   m_delay     = 3f;
    private float  m_scroll;
    public float   m_speed     = 1.5f;

    protected PTImageSheen()
    {
    }

    private void Update()
    {
      this.graphic.SetVerticesDirty();
      m_scroll += RealTime.deltaTime * m_speed;
      float num = 1f + m_delay;

      if ( m_scroll > num )
      {
        m_scroll -= num;
      }
    }

    public override void ModifyVertices( List<UIVertex> verts )
    {
      if ( !IsActive() )
      {
        return;
      }

      // The phase falls from 1 to 0 during the first unit of each cycle and stays 0 for the delay.
      float num = Mathf.Clamp( 1f - m_scroll, 0f, 1f );

      for ( int i = 0; i < verts.Count; i++ )
      {
        UIVertex value = verts[i];
        Color c = value.color;
        float num2 = 0f;
        float num3 = 0f;

        // Vertices are taken in groups of four per quad; corners 2 and 3 get x 1, and corners 1
        // and 2 get y 1.
        if ( i % 4 == 2 || i % 4 == 3 )
        {
          num2 = 1f;
        }

        if ( i % 4 == 1 || i % 4 == 2 )
        {
          num3 = 1f;
        }

        c.r       = ( num2 * 0.5f + num ) * 0.25f;
        c.g       = num3;
        value.color = c;
        verts[i]  = value;
      }
    }
  }
}
