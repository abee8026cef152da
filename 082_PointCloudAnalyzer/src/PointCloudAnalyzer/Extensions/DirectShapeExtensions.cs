using System;
using Autodesk.Revit.DB;
using System.Reflection;
namespace PointCloudAnalyzer.Extensions
{
    public static class DirectShapeExtensions
    {
        /// <summary>
        /// Sets the DirectShape as showing On Top of Model Elements
        /// </summary>
        /// <param name="directShape">The DirectShape being modified</param>
        /// <param name="onTopOfModelElements">True if presenting as On Top of Model Elements</param>
        public static void SetPresentationType( this DirectShape directShape, bool onTopOfModelElements )
        {
            // VersionNumber is parsed as an integer, e.g. "2022" gives 2022, so earlier releases
            // return before any reflection.
            if ( int.Parse( directShape.Document.Application.VersionNumber ) < 2021 ) return;// not supported before Revit 2021

            var dirShapeOptions = directShape.GetOptions();
            if ( dirShapeOptions == null ) return;

            // PresentationType is a non-public property, reached by reflection; if it is absent
            // the setter call below does nothing.
            var presentationTypePropertyInfo = typeof( DirectShapeOptions ).GetProperty( "PresentationType", BindingFlags.Instance | BindingFlags.NonPublic );
            var threadTransaction = new Transaction( directShape.Document );
            // Opens a transaction only when the caller has none open; inside an existing
            // transaction the change joins it.
            if ( !directShape.Document.IsModifiable )
                threadTransaction.Start( "DirectShape.SetPresentationType" );
            try
            {
                // true becomes 1 and false becomes 0 for the property value.
                presentationTypePropertyInfo?.SetValue( dirShapeOptions, Convert.ToInt32( onTopOfModelElements ) );

                directShape?.SetOptions( dirShapeOptions );
            }
            catch ( Exception )
            {
            }

            // Commit only the transaction this method started, even when setting the value threw.
            if ( threadTransaction.HasStarted() )
                threadTransaction.Commit();
        }
            /// <summary>
        /// Sets the shape's geometry again from what it holds, so that the shape is built anew with
        /// its current options; a null or deleted shape is left as it is (callers drop it).
        /// </summary>
        public static void ReCreateIfNullOrInvalid( this DirectShape directShape )
        {
            if ( directShape?.IsValidObject != true ) return;
            var geometry = directShape.get_Geometry( new Options() );
            if ( geometry == null ) return;
            var shape = new System.Collections.Generic.List<GeometryObject>( geometry );
            var transaction = new Transaction( directShape.Document );
            if ( !directShape.Document.IsModifiable )
                transaction.Start( "DirectShape.ReCreate" );
            try
            {
                directShape.SetShape( shape );
            }
            catch ( Exception )
            {
            }
            if ( transaction.HasStarted() )
                transaction.Commit();
        }
}
}
