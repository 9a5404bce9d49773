/*
 * 2D geometry helpers on Unity vectors and plain coordinates. They cover rotation about the
 * origin, the angle at a point between two others, line segment intersection and a
 * point-in-triangle test. rotated and rotatedf wrap the in-place rotations and return a Vector3
 * with z set to 0.
 */
using UnityEngine;
using System;

public static class Math2D {
  /// <summary>
  /// Rotates counterclockwise by a radians with the rotation matrix; the temporaries stop y's
  /// update from using the new x. For example, (1,0) rotated by pi/2 gives about (0,1).
  /// </summary>
  public static void rotate(ref double x, ref double y, double a) {
    double tempX = (x * Math.Cos(a)) - (y * Math.Sin(a));
    double tempY = (x * Math.Sin(a)) + (y * Math.Cos(a));
    x = tempX;
    y = tempY;
  }

  public static void rotatef(ref float x, ref float y, float a) {
    float tempX = (x * Mathf.Cos(a)) - (y * Mathf.Sin(a));
    float tempY = (x * Mathf.Sin(a)) + (y * Mathf.Cos(a));
    x = tempX;
    y = tempY;
  }

  public static Vector3 rotated(double x, double y, double a) {
    rotate(ref x, ref y, a);
    return new Vector3((float)x, (float)y, 0);
  }

  public static Vector3 rotatedf(float x, float y, float a) {
    rotatef(ref x, ref y, a);
    return new Vector3(x, y, 0);
  }

  public static float angleBetweenPoints(Vector2 reference, Vector2 p1, Vector2 p2) {
    float a = Vector2.Distance(reference, p1);
    float b = Vector2.Distance(reference, p2);
    float c = Vector2.Distance(p1, p2);

    // The law of cosines gives the angle at reference in degrees. With reference (0,0), p1 (1,0)
    // and p2 (0,1), a and b are 1, c is the square root of 2, the cosine is 0 and the result is
    // 90.
    float result = Mathf.Acos((a * a + b * b - c * c) / (2 * a * b)) * Mathf.Rad2Deg;
    return result;
  }

  public static bool isBetween(float x0, float x, float x1) {
    return x >= x0 && x <= x1;
  }

  public static bool findIntersection_LineSegments(float x0, float y0, float x1, float y1, float a0, float b0, float a1, float b1, ref Vector2 P, float edge) {
    float Q0X = -1;
    float Q0Y = -1;
    // den is zero when the two segments are parallel or collinear.
    float den = (b0 - b1) * (x0 - x1) - (y0 - y1) * (a0 - a1);
    if (den == 0) {// no intersection
      return false;
    }
    Q0X = (a0 * (y1 - b1) + a1 * (b0 - y1) + x1 * (b1 - b0)) / den;
    // edge narrows the accepted parameter range at both ends, so a positive edge ignores hits near
    // the segment endpoints.
    if (!isBetween(0 + edge, Q0X, 1 - edge)) {//doesnt intersect Poly 0 Line segment, dosnt need further checking
      return false;
    }
    Q0Y = (y1 * (x0 - a1) + b1 * (x1 - x0) + y0 * (a1 - x1)) / den;
    if (isBetween(0 + edge, Q0Y, 1 - edge)) {
      Q0X = 1 - Q0X;
      Q0Y = 1 - Q0Y;
      P.x = x0 + (x1 - x0) * Q0X;
      P.y = b0 + (b1 - b0) * Q0Y;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Each cross product measures P against one edge. All three at least minInside means P lies on
  /// the inner side of every edge of a counterclockwise A, B, C. With A (0,0), B (1,0), C (0,1) and
  /// P (0.25,0.25), each product is 0.5.
  /// </summary>
  public static bool PointInsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P, float minInside) {
    float ax = C.x - B.x, ay = C.y - B.y;
    float bx = A.x - C.x, by = A.y - C.y;
    float cx = B.x - A.x, cy = B.y - A.y;
    float apx = P.x - A.x, apy = P.y - A.y;
    float bpx = P.x - B.x, bpy = P.y - B.y;
    float cpx = P.x - C.x, cpy = P.y - C.y;
    float aCROSSbp, cCROSSap, bCROSScp;

    aCROSSbp = ax * bpy - ay * bpx;
    cCROSSap = cx * apy - cy * apx;
    bCROSScp = bx * cpy - by * cpx;

    return ((aCROSSbp >= minInside) && (bCROSScp >= minInside) && (cCROSSap >= minInside));
  }
}
