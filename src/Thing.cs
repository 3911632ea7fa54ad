/*
 * A coloured text mesh that spins and glides from a start position to a destination. Each
 * constructor calls the one with fewer arguments and adds one setting: base setup, then start
 * position, then destination, then speed. Each frame, Update turns elapsed time into a progress
 * factor clamped to 0..1. It eases the position along a sine curve and unwinds a random spin to
 * zero as the factor reaches 1. Render then draws the mesh with that transform. Calling SetDestPos
 * and then ResetTimer starts a new move from wherever the object currently is.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Drawing.Text;

namespace JalraVan {
    public class Thing {
        Matrix m_matrix;
        TextMesh m_mesh;
        Device m_device;
        Material m_material = new Material();
        Vector3 m_startPos;
        Vector3 m_destPos;
        float m_elapsed;
        float m_speed = 1.0f;
        float m_rotateFactor;

        public Thing(Device theDevice, TextMesh theMesh, Color theColor) {
            m_device = theDevice;
            m_mesh = theMesh;
            
            //colors
            m_material.Ambient = theColor;

            // speed
            m_speed = 1.0f;
            
            //timer
            m_elapsed = 0.0f;
            
            // matrix
            m_matrix = Matrix.Identity;
            // Next(5) yields 0 to 4. Cases 1 and 2 give half a turn either way. Cases 3 and 4 give
            // a random spin of up to 4π radians (two full turns).
            int rand = Program.Random.Next(5);
            float rotateFactor = 0.0f;

            switch (rand) {
                case 0:
                    rotateFactor = 0;
                break;
                
                case 1:
                    rotateFactor = (float)Math.PI;
                break;

                case 2:
                    rotateFactor = (float)-Math.PI;
                break;

                case 3:
                    rotateFactor = (float)Math.PI * (float)Program.Random.NextDouble() * 4;
                break;

                case 4:
                    rotateFactor = (float)-Math.PI * (float)Program.Random.NextDouble() * 4;
                break;
            }
            m_rotateFactor = rotateFactor;
        }

        public Thing(Device theDevice, TextMesh theMesh, Color theColor, Vector3 startPos) : this(theDevice, theMesh, theColor) {
            m_startPos = startPos;
            SetPos(m_startPos);
        }

        public Thing(Device theDevice, TextMesh theMesh, Color theColor, Vector3 startPos, Vector3 destPos) : this(theDevice, theMesh, theColor, startPos) {
            m_destPos = destPos;
        }
        
        public Thing(Device theDevice, TextMesh theMesh, Color theColor, Vector3 startPos, Vector3 destPos, float speed) : this(theDevice, theMesh, theColor, startPos, destPos) {
            m_speed = speed;
        }

        // accessors and mutators

        public void SetColor(Color color) {
            m_material.Ambient = color;
        }

        public Color GetColor() {
            return m_material.Ambient;
        }

        public void SetPos(Vector3 pos) {
            // Row 4 of a Direct3D matrix holds the translation, so only position changes and any
            // rotation is kept.
            m_matrix.M41 = pos.X;
            m_matrix.M42 = pos.Y;
            m_matrix.M43 = pos.Z;
        }

        public Vector3 GetPos() {
            return new Vector3(m_matrix.M41, m_matrix.M42, m_matrix.M43);
        }
        
        public void SetStartPos(Vector3 pos) {
            m_startPos = pos;
        }

        public void SetDestPos(Vector3 pos) {
            m_destPos = pos;
        }
        
        // interpolation (lerp)
        
        public Vector3 LerpPos(Vector3 startPos, Vector3 endPos, float factor) {
            // Plain linear blend with no clamping: factor 0.5 gives the midpoint, and factors
            // outside 0..1 extrapolate past the ends.
            return startPos + (endPos - startPos) * factor;
        }

        public Vector3 SmoothLerpPos(float factor) {
            // Sine over 0..π/2 starts fast and slows to a stop. For example, factor 0.5 gives
            // sin(π/4) ≈ 0.707, so the object is about 71% of the way there.
            return m_startPos + (m_destPos - m_startPos) * (float)Math.Sin(Math.PI / 2.0 * factor);
        }

        public void Update() {

            // Speed scales the time: with speed 2 the move finishes after 0.5 seconds of elapsed
            // time.
            float factor = m_speed * m_elapsed;
            if (factor < 0) factor = 0;
            if (factor > 1) factor = 1;

            // RotationZ rebuilds the whole matrix and clears the translation, so the position must
            // be written afterwards. At factor 1 the angle is zero.
            m_matrix = Matrix.RotationZ((1 - factor) * m_rotateFactor);
            SetPos(SmoothLerpPos(factor));

            // Arrived needs the product to exceed 1, so timing stops on the first frame past the
            // end. The factor stays clamped at 1 from then on.
            if (Arrived) 
                return;

            m_elapsed += Program.DeltaTime;
        }

        // Render an object to the device
        
        public void Render() {
            m_device.Material = m_material;
            // Matrix multiplication is not commutative; the mesh's own matrix centres it before this
            // object's spin and position are applied.
            m_device.Transform.World = m_mesh.Matrix * m_matrix;
            m_mesh.Draw();
        }

        public void ResetTimer() {
            m_elapsed = 0.0f;
            // The next move starts from the position currently drawn, so there is no jump.
            m_startPos = GetPos();
        }

        public bool Arrived {
            get {
                return ((m_speed * m_elapsed) > 1);
            }
        }

    }

}
