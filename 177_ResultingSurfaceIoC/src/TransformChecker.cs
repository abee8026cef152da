/*
 * Self-test that builds pairs of transforms from the same random integer vectors, one with the
 * Revit Transform and one with EnvTransform, and checks that they agree to 1e-10 per coordinate.
 * Run executes five checks in a fixed order, each over ten random cases. The first mismatch throws
 * an exception named after its check, and success returns a succeeded StatusMessage. One Random
 * instance feeds every case.
 */
using System;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#pragma warning disable 1591

internal sealed class TransformChecker : INamed
{
  private readonly Random myRandom;

  public TransformChecker()
  {
    myRandom = new Random();
  }

  public string Name
  {
    get { return "TransformationUtilitiesTests"; }
  }

  /// <summary>
  /// INamed's Execute runs the same checks as Run.
  /// </summary>
  StatusMessage INamed.Execute() => Run();


  public StatusMessage Run()
  {
    // The checks run in this fixed order. The first mismatch throws an exception carrying the
    // check's name, so later checks are not reached.
    Multiply_transfom_from_basis_and_origin_and_transfom_from_basises();
    Create_transfom_from_basis_and_origin();
    Create_transform_from_Basis_and_origin_correctly();
    Reflection_is_setted();
    translation_from_vector_is_setted();

    return StatusMessage.CreateSucceeded();
  }

  private void translation_from_vector_is_setted()
  {
    for (int i = 0; i < 10; i++)
    {
      translation_from_vector_is_setted(GetRandomXYZPoint());
    }
  }

  private void translation_from_vector_is_setted(Autodesk.Revit.DB.XYZ fXYZ)
  {
    // Both translations are compared by origin and by normalized bases through
    // AreTransformationsEqual.
    Transform transformFromRevitClasses = Transform.CreateTranslation(fXYZ);
    EnvTransform transformFromEnvClasses = EnvTransform.CreateTranslation(fXYZ.ToEnvPoint());

    if (!AreTransformationsEqual(transformFromRevitClasses, transformFromEnvClasses))
    {
      throw new Exception("translation_from_vector_is_setted");
    }
  }
  private void Reflection_is_setted()
  {
    for (int i = 0; i < 10; i++)
    {
      Reflection_is_setted(GetRandomXYZPoint(), GetRandomXYZPoint());
    }
  }

  private void Reflection_is_setted(XYZ fNormal, Autodesk.Revit.DB.XYZ fOrigin)
  {
    // Revit's reflection takes a plane built from the normal and origin, while EnvTransform takes
    // the two points directly.
    Transform transformFromRevitClasses = Transform.CreateReflection(Plane.CreateByNormalAndOrigin(fNormal, fOrigin));
    EnvTransform transformFromEnvClasses = EnvTransform.CreateReflection(fNormal.ToEnvPoint(), fOrigin.ToEnvPoint());

    if (!AreTransformationsEqual(transformFromRevitClasses, transformFromEnvClasses))
    {
      throw new Exception("Reflection_is_setted");
    }
  }


  private void Create_transform_from_Basis_and_origin_correctly()
  {
    for (int i = 0; i < 10; i++)
    {
      Create_transform_from_Basis_and_origin_correctly(GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint());
    }
  }

  private void Create_transform_from_Basis_and_origin_correctly(XYZ fOrigin, XYZ fBasisX, XYZ fBasisY, XYZ fBasisZ, XYZ fXYZForTransformation)
  {
    Transform transformFromRevitClasses = GetTransformFromRevitClasses(fOrigin, fBasisX, fBasisY, fBasisZ);
    EnvTransform transformFromEnvClasses = GetTransformFromEnvClasses(fOrigin, fBasisX, fBasisY, fBasisZ);

    // OfVector is applied to a fifth random vector; for the Revit transform this uses only the
    // bases, not the origin.
    XYZ pointByRevit = transformFromRevitClasses.OfVector(fXYZForTransformation);
    EnvPoint pointByEnv = transformFromEnvClasses.OfVector(fXYZForTransformation.ToEnvPoint());

    if (!ArePointsEqual(pointByRevit, pointByEnv))
    {
      throw new Exception("Create_transform_from_Basis_and_origin_correctly");
    }
  }

  private void Create_transfom_from_basis_and_origin()
  {
    for (int i = 0; i < 10; i++)
    {
      Create_transfom_from_basis_and_origin(GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint());
    }
  }

  private void Create_transfom_from_basis_and_origin(XYZ fOrigin, XYZ fBasisX, XYZ fBasisY, XYZ fBasisZ)
  {
    Transform transformFromRevitClasses = GetTransformFromRevitClasses(fOrigin, fBasisX, fBasisY, fBasisZ);
    EnvTransform transformFromEnvClasses = GetTransformFromEnvClasses(fOrigin, fBasisX, fBasisY, fBasisZ);

    // The inverses are compared, not the transforms themselves.
    Transform inverseByRevit = transformFromRevitClasses.Inverse;
    EnvTransform inverseByEnv = transformFromEnvClasses.Inverse;

    if (!AreTransformationsEqual(inverseByRevit, inverseByEnv))
    {
      throw new Exception("Create_transfom_from_basis_and_origin");
    }
  }

  private bool AreTransformationsEqual(Transform fFromRevitClasses, EnvTransform fFromEnvClasses)
  {
    // Origins are compared as they are, while bases are normalized first, so only their directions
    // have to agree, not their lengths.
    return ArePointsEqual(fFromRevitClasses.Origin, fFromEnvClasses.Origin) &&
           ArePointsEqual(fFromRevitClasses.BasisX.Normalize(), fFromEnvClasses.BasisX.Normalize()) &&
           ArePointsEqual(fFromRevitClasses.BasisY.Normalize(), fFromEnvClasses.BasisY.Normalize()) &&
           ArePointsEqual(fFromRevitClasses.BasisZ.Normalize(), fFromEnvClasses.BasisZ.Normalize());
  }

  private void Multiply_transfom_from_basis_and_origin_and_transfom_from_basises()
  {
    for (int i = 0; i < 10; i++)
    {
      Multiply_transfom_from_basis_and_origin_and_transfom_from_basises(GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint(), GetRandomXYZPoint());
    }
  }

  private void Multiply_transfom_from_basis_and_origin_and_transfom_from_basises(XYZ fOrigin, XYZ fBasisX, XYZ fBasisY, XYZ fBasisZ)
  {
    // Builds a mutually perpendicular frame: normal is perpendicular to Y and Z, and newBasisZ is
    // perpendicular to normal and Y. With Y (1,0,0) and Z (0,1,0), normal is (0,0,1) and newBasisZ
    // is (0,1,0).
    XYZ normal = fBasisY.CrossProduct(fBasisZ);
    XYZ newBasisZ = normal.CrossProduct(fBasisY);

    Transform transformFromRevitClasses = GetTransformFromRevitClasses(fOrigin, fBasisY, newBasisZ, normal);
    EnvTransform transformFromEnvClasses = GetTransformFromEnvClasses(fOrigin, fBasisY, newBasisZ, normal);

    // The fourth random vector is mapped with OfPoint, so the origin is added as well.
    XYZ pointByRevit = transformFromRevitClasses.OfPoint(fBasisX);
    EnvPoint pointByEnv = transformFromEnvClasses.OfPoint(fBasisX.ToEnvPoint());

    if (!ArePointsEqual(pointByRevit, pointByEnv))
    {
      throw new Exception("Multiply_transfom_from_basis_and_origin_and_transfom_from_basises");
    }
  }


  private bool ArePointsEqual(XYZ fFromRevitClasses, EnvPoint fFromEnvClasses)
  {
    // Uses an absolute tolerance of 1e-10 per coordinate, while the inputs are integers of
    // magnitude up to 100.
    return Math.Abs(fFromRevitClasses.X - fFromEnvClasses.X) < 1e-10 &&
           Math.Abs(fFromRevitClasses.Y - fFromEnvClasses.Y) < 1e-10 &&
           Math.Abs(fFromRevitClasses.Z - fFromEnvClasses.Z) < 1e-10;
  }

  private EnvTransform GetTransformFromEnvClasses(XYZ fOrigin, XYZ fBasisX, XYZ fBasisY, XYZ fBasisZ)
  {
    // Both builders set the same origin and the same bases normalized through Revit's XYZ, so the
    // two transforms start from identical numbers.
    EnvTransform transform = EnvTransform.Identity;
    transform.Origin = fOrigin.ToEnvPoint();
    transform.BasisX = fBasisX.Normalize().ToEnvPoint();
    transform.BasisY = fBasisY.Normalize().ToEnvPoint();
    transform.BasisZ = fBasisZ.Normalize().ToEnvPoint();
    return transform;
  }

  private Transform GetTransformFromRevitClasses(XYZ fOrigin, XYZ fBasisX, XYZ fBasisY, XYZ fBasisZ)
  {
    Transform transform = Transform.Identity;
    transform.Origin = fOrigin;
    transform.BasisX = fBasisX.Normalize();
    transform.BasisY = fBasisY.Normalize();
    transform.BasisZ = fBasisZ.Normalize();
    return transform;
  }

  private XYZ GetRandomXYZPoint()
  {
    return new XYZ(GetRandomInt(), GetRandomInt(), GetRandomInt());
  }

  private int GetRandomInt()
  {
    // The upper bound of Next is exclusive, so each coordinate runs from -100 to 99.
    return myRandom.Next(-100, 100); 
  }

  public void Release()
  {
  }
}
