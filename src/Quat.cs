/*
 * Converts a rotation matrix to a quaternion and extracts a quaternion's rotated basis axes
 * without building a full matrix. It also normalizes quaternions, falling back to identity. Each
 * axis method returns a column of the quaternion's rotation matrix, which is the same as rotating
 * the unit X, Y or Z vector by that quaternion.
 */
using UnityEngine;

public class Quat {
    /// <summary>
    /// Derives the largest of w, x, y and z first, from the trace or from a diagonal entry. This
    /// keeps the square-root argument well above zero and avoids dividing by a tiny s.
    /// </summary>
    public static Quaternion Create (Matrix4x4 mat) {
        Quaternion quat = new Quaternion();

        float w = mat.m00 + mat.m11 + mat.m22;

        // For the identity matrix the trace is 3, so s = 0.5 / 2 = 0.25, the off-diagonal
        // differences are 0, and w = 0.25 / 0.25 = 1.
        if (w > 0.0f) {
            float s = 0.5f / Mathf.Sqrt(1.0f + w);
            quat.x = (mat.m21 - mat.m12) * s;
            quat.y = (mat.m02 - mat.m20) * s;
            quat.z = (mat.m10 - mat.m01) * s;
            quat.w = 0.25f / s;
        } else {
            // When the trace is not positive, w is small, so the component for the largest
            // diagonal entry is found first. A 180-degree turn about X has diagonal (1, -1, -1),
            // which gives s = 0.5 / 2 = 0.25, x = 1 and the other components 0.
            if (mat.m00 > mat.m11 && mat.m00 > mat.m22) {
                float s = 0.5f / Mathf.Sqrt(1.0f + mat.m00 - mat.m11 - mat.m22);
                quat.w = (mat.m21 - mat.m12) * s;
                quat.x = 0.25f / s;
                quat.y = (mat.m01 + mat.m10) * s;
                quat.z = (mat.m02 + mat.m20) * s;
            } else {
                if (mat.m11 > mat.m22) {
                    float s = 0.5f / Mathf.Sqrt(1.0f + mat.m11 - mat.m00 - mat.m22);
                    quat.x = (mat.m01 + mat.m10) * s;
                    quat.y = 0.25f / s;
                    quat.z = (mat.m12 + mat.m21) * s;
                    quat.w = (mat.m02 - mat.m20) * s;
                } else {
                    float s = 0.5f / Mathf.Sqrt(1.0f + mat.m22 - mat.m00 - mat.m11);
                    quat.x = (mat.m02 + mat.m20) * s;
                    quat.y = (mat.m12 + mat.m21) * s;
                    quat.z = 0.25f / s;
                    quat.w = (mat.m10 - mat.m01) * s;
                }
            }
        }

        return quat;
    }

    /// <summary>
    /// Any index other than 0 or 1 falls through to Z.
    /// </summary>
    public static Vector3 GetAxis (Quaternion quat, int axisIndex) {
        switch (axisIndex) {
            case 0:
                return GetAxisX(quat);
            case 1:
                return GetAxisY(quat);
            default:
                return GetAxisZ(quat);
        }
    }

    /// <summary>
    /// Computes only the six products the first column needs.
    /// </summary>
    public static Vector3 GetAxisX (Quaternion quat) {
        float x2 = quat.x + quat.x;
        float y2 = quat.y + quat.y;
        float z2 = quat.z + quat.z;

        float yy2 = quat.y * y2;
        float zz2 = quat.z * z2;
        float xy2 = quat.y * x2;
        float zw2 = quat.w * z2;
        float xz2 = quat.z * x2;
        float yw2 = quat.w * y2;

        float matXX = 1.0f - (yy2 + zz2);
        float matXY = (xy2 + zw2);
        float matXZ = (xz2 - yw2);

        return new Vector3(matXX, matXY, matXZ);
    }

    public static Vector3 GetAxisY (Quaternion quat) {
        float x2 = quat.x + quat.x;
        float y2 = quat.y + quat.y;
        float z2 = quat.z + quat.z;

        float xy2 = quat.y * x2;
        float zw2 = quat.w * z2;
        float xx2 = quat.x * x2;
        float zz2 = quat.z * z2;
        float yz2 = quat.z * y2;
        float xw2 = quat.w * x2;

        float matYX = (xy2 - zw2);
        float matYY = 1.0f - (xx2 + zz2);
        float matYZ = (yz2 + xw2);

        return new Vector3(matYX, matYY, matYZ);
    }

    /// <summary>
    /// z is never doubled here, because every term pairs quat.z or quat.w with a doubled x or y.
    /// </summary>
    public static Vector3 GetAxisZ (Quaternion quat) {
        float x2 = quat.x + quat.x;
        float y2 = quat.y + quat.y;

        float xz2 = quat.z * x2;
        float yw2 = quat.w * y2;
        float yz2 = quat.z * y2;
        float xw2 = quat.w * x2;
        float xx2 = quat.x * x2;
        float yy2 = quat.y * y2;

        float matZX = (xz2 + yw2);
        float matZY = (yz2 - xw2);
        float matZZ = 1.0f - (xx2 + yy2);

        return new Vector3(matZX, matZY, matZZ);
    }

    /// <summary>
    /// Computes all three axes from one shared set of nine products, so it needs fewer operations
    /// than three single-axis calls. Results are written through the ref vectors.
    /// </summary>
    public static void GetAxis (Quaternion quat, ref Vector3 axisX, ref Vector3 axisY, ref Vector3 axisZ) {
        float x2 = quat.x + quat.x;
        float y2 = quat.y + quat.y;
        float z2 = quat.z + quat.z;

        float xx2 = x2 * quat.x;
        float xy2 = x2 * quat.y;
        float xz2 = x2 * quat.z;
        float xw2 = x2 * quat.w;
        float yy2 = y2 * quat.y;
        float yz2 = y2 * quat.z;
        float yw2 = y2 * quat.w;
        float zz2 = z2 * quat.z;
        float zw2 = z2 * quat.w;

        axisX.x = 1.0f - (yy2 + zz2);
        axisX.y = (xy2 + zw2);
        axisX.z = (xz2 - yw2);

        axisY.x = (xy2 - zw2);
        axisY.y = 1.0f - (xx2 + zz2);
        axisY.z = (yz2 + xw2);

        axisZ.x = (xz2 + yw2);
        axisZ.y = (yz2 - xw2);
        axisZ.z = 1.0f - (xx2 + yy2);
    }

    /// <summary>
    /// The near-zero test uses the squared magnitude, so no square root is taken for it. Below 1e-8
    /// the input is replaced by identity rather than divided by almost zero. For example, (0,0,0,2)
    /// has squared magnitude 4 and scale 0.5, giving (0,0,0,1).
    /// </summary>
    public static Quaternion Normalize (Quaternion quat) {
        float mag = quat.x * quat.x + quat.y * quat.y + quat.z * quat.z + quat.w * quat.w;

        if (mag > 1.0e-8f) {
            float imag = 1.0f / Mathf.Sqrt(mag);

            quat.x *= imag;
            quat.y *= imag;
            quat.z *= imag;
            quat.w *= imag;
        } else {
            quat.x = 0.0f;
            quat.y = 0.0f;
            quat.z = 0.0f;
            quat.w = 1.0f;
        }
        return quat;
    }
}
