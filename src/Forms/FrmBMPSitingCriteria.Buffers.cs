/*
 * Builds distance-band polygons around a feature layer's shapefile by chaining the ArcGIS
 * geoprocessing tools Buffer, Dissolve and Union. The two CreateSingleBufferFeature methods pick a
 * tool chain from the minimum and maximum distances. The in-memory variant keeps intermediates in
 * the in-memory workspace and writes only the final shapefile. When only a minimum is given,
 * GenerateLayerWholeExtent supplies a rectangle over the map's full extent as the outer bound, and
 * RemoveOverlap then deletes the union rows lying inside the union's first input. Output names are
 * built from the input layer name, a resource suffix and the global counters createdSoilCount and
 * appCount, so GenerateRoadLayer can find the result by rebuilding that name. Layers are looked up
 * by name in the focus map, and errors are shown and logged, not thrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

using BMPSitingTool.Utilities;
using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;

namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : System.Windows.Forms.Form
    {
        #region methods

        /// <summary>
        /// Writes the final band and every intermediate as shapefiles in strWorkspacePath. Each
        /// geoprocessing step reads the previous step's output by path, and Execute runs the tools
        /// one after another, so the order of steps inside each branch must be kept. The result is
        /// the Buf-named shapefile, which RemoveOverlap trims when the chain ends in a Union.
        /// </summary>
        private void CreateSingleBufferFeature(int bufferMin, int bufferMax, String strWorkspacePath, String InFlayerName)
        {

            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap pMap = mxDocument.FocusMap;
            try
            {
                String outFileName = strWorkspacePath;
                // The two global counters go into every name built below. They keep one run's
                // outputs apart from another's, and they must not change before GenerateRoadLayer
                // rebuilds the same name.
                String SoilRule_Count = System.Convert.ToString(SitingToolGlobal.createdSoilCount);
                String app_count = System.Convert.ToString(SitingToolGlobal.appCount);

                // A separator is added only where the path does not already end with one.
                if (!strWorkspacePath.EndsWith("\\"))
                {
                    outFileName = strWorkspacePath + "\\";
                }


                // For an input named Roads with createdSoilCount 1 and appCount 1, each name is
                // Roads, then the resource suffix, then 1_1.
                String strBufMaxLayerName = InFlayerName + Resource.BufMax + SoilRule_Count + "_" + app_count;
                String strBufMinLayerName = InFlayerName + Resource.BufMin + SoilRule_Count + "_" + app_count;
                String strDisMAXLayerName = InFlayerName + Resource.DisMax + SoilRule_Count + "_" + app_count;
                String strDisMINLayerName = InFlayerName + Resource.DisMin + SoilRule_Count + "_" + app_count;
                String strBufferLayerName = InFlayerName + Resource.Buf + SoilRule_Count + "_" + app_count;


                IFeatureLayer pLayer = null;
                // The layer is used only for its shape type. If no layer of that name is in the
                // focus map, reading FeatureClass below throws when bufferMin <= 0, and the catch
                // block reports it.
                pLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(InFlayerName, pMap);


                ESRI.ArcGIS.Geoprocessor.Geoprocessor geopro = new Geoprocessor();
                ESRI.ArcGIS.AnalysisTools.Buffer pSingleSlectedFeasureBuffer = new ESRI.ArcGIS.AnalysisTools.Buffer();
                ESRI.ArcGIS.DataManagementTools.Dissolve pDissolveWholeFCFeasure = new ESRI.ArcGIS.DataManagementTools.Dissolve();
                ESRI.ArcGIS.AnalysisTools.Union pUnion = new ESRI.ArcGIS.AnalysisTools.Union();

                // The branch is chosen by the two distances. For example, min 0 and max 100 takes
                // this branch, min 50 and max 0 takes the max-zero branch, and min 50 and max 100
                // takes the branch where both are positive.
                if (bufferMin <= 0)
                {
                    // For a polygon input, the input itself is the inner bound. The union of the
                    // input with its dissolved outer buffer, minus the rows inside the input,
                    // leaves the area from the polygon edge out to bufferMax.
                    if (pLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                    {
                        //polygon geofeature
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strDisMAXLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strDisMINLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        // The multi-value input is a semicolon-separated list. Its first entry
                        // decides which FID_ field RemoveOverlap filters on, so the input
                        // shapefile must stay first here.
                        pUnion.in_features = outFileName + InFlayerName + Resource.ShapeFileExt + ";" + outFileName + strDisMAXLayerName + Resource.ShapeFileExt;
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.gaps = Resource.GAPS;
                        pUnion.join_attributes = Resource.onlyFID;
                        geopro.Execute(pUnion, null);

                        // The first union input here is the raw input layer, so the filter field
                        // is built from InFlayerName.
                        RemoveOverlap(strBufferLayerName, InFlayerName);//added 30JAN2013
                    }
                    else//only buffer mx (for polyline and point geofeature)
                    {
                        // Lines and points have no area to exclude, so the result is simply the
                        // dissolved buffer up to bufferMax, with no Union and no RemoveOverlap.
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);
                    }

                }
                else
                {
                    // A maximum of zero or less means there is no outer limit. The result is then
                    // everything farther than bufferMin, bounded only by the map's full extent.
                    if (bufferMax <= 0)
                    {
                        //MAX BUFFER IS ZERO
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = outFileName + strBufMinLayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMin;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + strBufMinLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strDisMINLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        // This creates the shapefile under the BufMax name, but fills it with one
                        // rectangle covering the map's full extent instead of a buffer. The
                        // returned layer is not used, so if this step fails, the error shows up
                        // only when the Union below runs.
                        GenerateLayerWholeExtent(strWorkspacePath, strBufMaxLayerName);

                        pUnion.in_features = outFileName + strBufMinLayerName + Resource.ShapeFileExt + ";" + outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.join_attributes = Resource.onlyFID;
                        pUnion.gaps = Resource.GAPS;
                        geopro.Execute(pUnion, null);

                        // Filtering on the undissolved min buffer, which is the first union input,
                        // removes every row within bufferMin and keeps the rest of the extent.
                        RemoveOverlap(strBufferLayerName, strBufMinLayerName);//added 30JAN2013
                    }
                    else
                    {
                        //BOTH BUFFER ARE > ZERO
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        // When both distances are positive, the inner dissolved buffer is unioned
                        // with the outer one. Removing the rows inside the inner buffer leaves the
                        // band between bufferMin and bufferMax.
                        pSingleSlectedFeasureBuffer.out_feature_class = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = outFileName + strBufMinLayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMin;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strDisMAXLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + strBufMinLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strDisMINLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        // DisMin must stay first so that RemoveOverlap filters on its FID_ field.
                        pUnion.in_features = outFileName + strDisMINLayerName + Resource.ShapeFileExt + ";" + outFileName + strDisMAXLayerName + Resource.ShapeFileExt;
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.join_attributes = Resource.onlyFID;
                        pUnion.gaps = Resource.GAPS;
                        geopro.Execute(pUnion, null);

                        RemoveOverlap(strBufferLayerName, strDisMINLayerName);//added 30JAN2013
                    }
                }

            }
            catch (Exception exc)
            {
                // The exception is swallowed, so the caller sees no failure. Any intermediate
                // shapefiles already written stay in the workspace.
                MessageBox.Show(this, "Error at CreateSingleBufferFeature: " + exc.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CreateSingleBufferFeature: " + exc.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Uses the same case choice as CreateSingleBufferFeature, but writes intermediates to the
        /// in-memory workspace. Only the final Buf shapefile and any whole-extent rectangle are
        /// written to strWorkspacePath. The polygon case differs: it unions the dissolved input
        /// DisMin instead of the raw input and filters on DisMin. The max-zero case skips the
        /// dissolve and unions the undissolved in-memory min buffer directly.
        /// </summary>
        private void CreateSingleBufferFeature_inMemory(int bufferMin, int bufferMax, String strWorkspacePath, String InFlayerName)
        {

            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap pMap = mxDocument.FocusMap;

            ESRI.ArcGIS.Geoprocessor.Geoprocessor geopro = new Geoprocessor();
            ESRI.ArcGIS.AnalysisTools.Buffer pSingleSlectedFeasureBuffer = new ESRI.ArcGIS.AnalysisTools.Buffer();
            ESRI.ArcGIS.DataManagementTools.Dissolve pDissolveWholeFCFeasure = new ESRI.ArcGIS.DataManagementTools.Dissolve();
            ESRI.ArcGIS.AnalysisTools.Union pUnion = new ESRI.ArcGIS.AnalysisTools.Union();

            try
            {

                String outFileName = strWorkspacePath;
                String SoilRule_Count = System.Convert.ToString(SitingToolGlobal.createdSoilCount);
                String app_count = System.Convert.ToString(SitingToolGlobal.appCount);

                if (!strWorkspacePath.EndsWith("\\"))
                {
                    outFileName = strWorkspacePath + "\\";
                }

                String strBufMaxLayerName = InFlayerName + Resource.BufMax + SoilRule_Count + "_" + app_count;
                String strBufMinLayerName = InFlayerName + Resource.BufMin + SoilRule_Count + "_" + app_count;
                String strDisMAXLayerName = InFlayerName + Resource.DisMax + SoilRule_Count + "_" + app_count;
                String strDisMINLayerName = InFlayerName + Resource.DisMin + SoilRule_Count + "_" + app_count;
                String strBufferLayerName = InFlayerName + Resource.Buf + SoilRule_Count + "_" + app_count;

                IFeatureLayer pLayer = null;
                pLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(InFlayerName, pMap);

                if (bufferMin <= 0)
                {
                    if (pLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                    {
                        //polygon geofeature
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        // In-memory outputs are addressed as the workspace name, a backslash and
                        // the bare layer name, with no shapefile extension.
                        pSingleSlectedFeasureBuffer.out_feature_class = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pDissolveWholeFCFeasure.out_feature_class = Resource.InMemory + "\\" + strDisMAXLayerName;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pDissolveWholeFCFeasure.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.out_feature_class = Resource.InMemory + "\\" + strDisMINLayerName;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pUnion.in_features = Resource.InMemory + "\\" + strDisMINLayerName + ";" + Resource.InMemory + "\\" + strDisMAXLayerName;
                        // The union output is the only step in this branch written to disk.
                        // RemoveOverlap then edits it through the focus map.
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.gaps = Resource.GAPS;
                        pUnion.join_attributes = Resource.onlyFID;
                        geopro.Execute(pUnion, null);

                        RemoveOverlap(strBufferLayerName, strDisMINLayerName);//added 6FEB2013
                    }
                    else//only buffer mx (for polyline and point geofeature)
                    {
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pDissolveWholeFCFeasure.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                    }
                }
                else
                {
                    if (bufferMax <= 0)
                    {
                        //MAX BUFFER IS ZERO ONLY, 3FEB2013
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = Resource.InMemory + "\\" + strBufMinLayerName;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMin;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        // The whole-extent rectangle is always created as a shapefile on disk,
                        // even in this variant, so the union below mixes an in-memory path with a
                        // disk path.
                        GenerateLayerWholeExtent(strWorkspacePath, strBufMaxLayerName);

                        pUnion.in_features = Resource.InMemory + "\\" + strBufMinLayerName + ";" + outFileName + strBufMaxLayerName + Resource.ShapeFileExt;
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.join_attributes = Resource.onlyFID;
                        pUnion.gaps = Resource.GAPS;
                        geopro.Execute(pUnion, null);

                        RemoveOverlap(strBufferLayerName, strBufMinLayerName);//added 6FEB2013

                    }
                    else
                    {
                        //BOTH BUFFER ARE > ZERO
                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMax;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pSingleSlectedFeasureBuffer.in_features = outFileName + InFlayerName + Resource.ShapeFileExt;
                        pSingleSlectedFeasureBuffer.out_feature_class = Resource.InMemory + "\\" + strBufMinLayerName;
                        pSingleSlectedFeasureBuffer.buffer_distance_or_field = bufferMin;
                        geopro.Execute(pSingleSlectedFeasureBuffer, null);

                        pDissolveWholeFCFeasure.in_features = Resource.InMemory + "\\" + strBufMaxLayerName;
                        pDissolveWholeFCFeasure.out_feature_class = Resource.InMemory + "\\" + strDisMAXLayerName;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pDissolveWholeFCFeasure.in_features = Resource.InMemory + "\\" + strBufMinLayerName;
                        pDissolveWholeFCFeasure.out_feature_class = Resource.InMemory + "\\" + strDisMINLayerName;
                        pDissolveWholeFCFeasure.multi_part = Resource.multiPART;
                        geopro.Execute(pDissolveWholeFCFeasure, null);

                        pUnion.in_features = Resource.InMemory + "\\" + strDisMINLayerName + ";" + Resource.InMemory + "\\" + strDisMAXLayerName;
                        pUnion.out_feature_class = outFileName + strBufferLayerName + Resource.ShapeFileExt;
                        pUnion.join_attributes = Resource.onlyFID;
                        pUnion.gaps = Resource.GAPS;
                        geopro.Execute(pUnion, null);

                        // The filter field comes from the DisMin name. The existing comment on
                        // RemoveOverlap shows how a long name is cut to ten characters.
                        RemoveOverlap(strBufferLayerName, strDisMINLayerName);
                    }
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Error at CreateSingleBufferFeature: " + exc.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CreateSingleBufferFeature: " + exc.Message);
            }
            finally
            {
                // The geoprocessor and tool objects are dropped whether or not a step failed.
                geopro = null;
                pSingleSlectedFeasureBuffer = null;
                pDissolveWholeFCFeasure = null;
                pUnion = null;
                // Forcing a collection and waiting for finalizers lets the dropped COM wrappers be
                // finalized before the method returns.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }


        /// <summary>
        /// Creates a polygon shapefile named CreatedFlayerName in strWorkspacePath and stores one
        /// rectangle in it, spanning the active view's full extent. It returns the layer found
        /// under that name in the focus map, or null if any step throws. The lookup after
        /// CreateFeatureclass works only if the new feature class is by then a layer in the focus
        /// map.
        /// </summary>
        private IFeatureLayer GenerateLayerWholeExtent(String strWorkspacePath, String CreatedFlayerName)
        {

            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap pMap = mxDocument.FocusMap;
            ILayer pLayer = null;
            ISpatialReference pSRef = null;
            IFeatureLayer outLayer = null;
            try
            {
                // With an empty map, get_Layer(0) throws and the method returns null. If no layer
                // is valid, the loop leaves pLayer on the last layer.
                pLayer = pMap.get_Layer(0);
                for (int ii = 0; ii < pMap.LayerCount; ii++)
                {
                    pLayer = pMap.get_Layer(ii);
                    if (pLayer.Valid)
                        break;

                }

                // The new feature class takes its spatial reference from the first valid layer
                // found above.
                pSRef = SitingToolUtilities.GetSpatialReferenceForLayer(pLayer);

                String outFileName = strWorkspacePath;
                if (!strWorkspacePath.EndsWith("\\"))
                {
                    outFileName = strWorkspacePath + "\\";
                }

                IEnvelope pEnv = null;
                IFeature pWholeExtentFeature = null;
                IFeatureCursor pWholeExtentFeatureCursor = null;

                IPolygon pPoly = null;
                IPoint pFromPoint1, pFromPoint2, pFromPoint3, pFromPoint4 = null;
                IPointCollection pPntCol = null;

                ESRI.ArcGIS.Geoprocessor.Geoprocessor geopro = new Geoprocessor();

                // FullExtent covers every layer in the view, not just the visible area, so the
                // rectangle bounds everything drawn in the map.
                pEnv = ((IActiveView)mxDocument.ActiveView).FullExtent as IEnvelope;

                ESRI.ArcGIS.DataManagementTools.CreateFeatureclass pCreatedWholeExtentShapeFile = new ESRI.ArcGIS.DataManagementTools.CreateFeatureclass();
                pCreatedWholeExtentShapeFile.out_path = outFileName;
                pCreatedWholeExtentShapeFile.out_name = CreatedFlayerName + Resource.ShapeFileExt;
                pCreatedWholeExtentShapeFile.geometry_type = "POLYGON";
                pCreatedWholeExtentShapeFile.spatial_reference = pSRef;
                geopro.Execute(pCreatedWholeExtentShapeFile, null);

                // The corners run (XMin,YMin), (XMin,YMax), (XMax,YMax), (XMax,YMin). An extent
                // from 0,0 to 100,50 gives the ring (0,0), (0,50), (100,50), (100,0), which Close
                // ends back at (0,0).
                pFromPoint1 = new ESRI.ArcGIS.Geometry.Point();
                pFromPoint1.X = pEnv.XMin;
                pFromPoint1.Y = pEnv.YMin;

                pFromPoint2 = new ESRI.ArcGIS.Geometry.Point();
                pFromPoint2.X = pEnv.XMin;
                pFromPoint2.Y = pEnv.YMax;

                pFromPoint3 = new ESRI.ArcGIS.Geometry.Point();
                pFromPoint3.X = pEnv.XMax;
                pFromPoint3.Y = pEnv.YMax;

                pFromPoint4 = new ESRI.ArcGIS.Geometry.Point();
                pFromPoint4.X = pEnv.XMax;
                pFromPoint4.Y = pEnv.YMin;

                pPoly = new Polygon() as IPolygon;


                pPntCol = pPoly as IPointCollection;
                pPntCol.AddPoint(pFromPoint1, Type.Missing, Type.Missing);
                pPntCol.AddPoint(pFromPoint2, Type.Missing, Type.Missing);
                pPntCol.AddPoint(pFromPoint3, Type.Missing, Type.Missing);
                pPntCol.AddPoint(pFromPoint4, Type.Missing, Type.Missing);
                pPoly.Close();

                outLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(CreatedFlayerName, pMap);
                // The update cursor is opened on the feature class and then released after the
                // feature is stored.
                pWholeExtentFeatureCursor = outLayer.FeatureClass.Update(null, false);
                // CreateFeature with Store writes exactly one row, so the shapefile holds a single
                // rectangle.
                pWholeExtentFeature = outLayer.FeatureClass.CreateFeature();
                pWholeExtentFeature.Shape = pPoly;
                pWholeExtentFeature.Store();
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWholeExtentFeatureCursor);

            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Error at GenerateLayerWholeExtent: " + exc.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateLayerWholeExtent: " + exc.Message);
            }

            // Callers in this file ignore the returned layer and use the shapefile by path
            // instead.
            return (outLayer);
        }

                   

        /// <summary>
        /// Deletes from the union output every row whose FID_ field of the union's first input,
        /// firstInputName, is not -1. A row with -1 lies outside that input, so only that part of
        /// the union stays.
        /// </summary>
        private void RemoveOverlap(String fileName, String firstInputName)
        {
            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap pMap = mxDocument.FocusMap;
            IFeatureLayer pLayer = null;

            try
            {
                String pFID_Name;
                // RemoveOverlap finds the union output through the focus map, not by file path. If
                // no layer of that name is there, it reports the missing shapefile and returns
                // without changes.
                pLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(fileName, pMap);
                if (pLayer == null)
                {
                    MessageBox.Show(this, "Shapefile " + fileName + " is not generated", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "Shapefile " + fileName + " is not generated");
                    return;
                }

                // Shapefile field names are limited to 10 characters. The name built here must
                // match the FID field that Union wrote into the table for its first input. For
                // example, FID_RoadsBufDisMin1_1 becomes FID_RoadsB.
                pFID_Name = "FID_" + firstInputName;
                if (pFID_Name.Length > 10)
                    pFID_Name = pFID_Name.Substring(0, 10);//restricted length filed name to 10 cahr required only for shapefile

                IQueryFilter queryFilter = new ESRI.ArcGIS.Geodatabase.QueryFilter();

                ITable table = null;
                if (pLayer != null)
                {
                    table = (ITable)pLayer.FeatureClass;
                    // For a first input named RoadsBufDisMin1_1, the clause is FID_RoadsB <> -1.
                    queryFilter.WhereClause = " " + pFID_Name + " <> -1 ";
                    // Rows are deleted straight from the shapefile's table, so the union output on
                    // disk is changed in place.
                    table.DeleteSearchedRows(queryFilter);
                }


            }
            catch (Exception exc)
            {
                // A failure here leaves the union output with all its rows, so the result still
                // includes the area it should have excluded.
                MessageBox.Show(this, "Error at RemoveOverlap: " + exc.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at RemoveOverlap: " + exc.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Produces the road band for one BMP. It copies the road data into the work folder, runs
        /// PrepareBufferFeature with the BMP's DC_RB value, then looks up the Buf layer by
        /// rebuilding the name that the buffer methods give their final output.
        /// </summary>
        private IFeatureLayer GenerateRoadLayer(BMPobj oBMP)
        {
            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap pMap = mxDocument.FocusMap;
            IFeatureLayer outLayer = null;
            try
            {
                // If the copy fails, the method shows a message and returns null without writing a
                // log entry.
                if (!Copy_FeatureData_toWorkfolder(Settings.Roaddata))
                {
                    MessageBox.Show(this, "The Road layer could not be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return (null);
                }


                PrepareBufferFeature(oBMP.DC_RB, Settings.WorkingfolderParent, Settings.Roaddata);

                // The name must match the strBufferLayerName pattern in the buffer methods
                // exactly, including the current values of both global counters. Otherwise the
                // lookup finds no layer.
                outLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.Buf + System.Convert.ToString(SitingToolGlobal.createdSoilCount) + "_" + System.Convert.ToString(SitingToolGlobal.appCount), pMap);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Error at GenerateRoadLayer: " + exc.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateRoadLayer: " + exc.Message);
            }
            // Returns null if the copy failed, an exception was caught, or the lookup found no
            // match.
            return (outLayer);

        }  

        #endregion
    }

}
