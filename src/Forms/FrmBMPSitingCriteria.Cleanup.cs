/*
 * Clears a siting run's intermediate output out of the active ArcMap map and out of the working
 * folders on disk. Layers the caller already holds are passed in and removed directly. All other
 * layers and datasets are found by name, with each name built from a Settings base name, a
 * Resource suffix, a soil id and the run counters SitingToolGlobal.appCount and createdSoilCount,
 * so those counters must still hold the values they had when the data was created. The method
 * first takes layers out of the map and then deletes the backing datasets by the same names. One
 * try block wraps all of it, so the first exception stops every later step and is only reported.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using BMPSitingTool.Forms;
using BMPSitingTool.Utilities;



namespace BMPSitingTool.Forms
{
	public partial class FrmBMPSitingCriteria : Form
	{
		#region Private/Public Methods
		/// <summary>
		/// Each of the seven layer arguments may be null, in which case it is skipped. A non-null
		/// argument is removed from the map and its COM object is released, so the caller must not
		/// use that reference after this call returns. Only the road and stream layers found by
		/// name inside the method also have their datasets deleted along with the map layer.
		/// </summary>
		private void CleanupLayers(IRasterLayer pInRasterLay, IFeatureLayer pInImpLayer, IFeatureLayer pWTLayer, IFeatureLayer pLanduseLayer, IFeatureLayer pInFlowLayer, IFeatureLayer pInmrlcLayer, IFeatureLayer pInSlopeLayer)
		{

			// Every lookup and DeleteLayer call in the method acts on FocusMap, the data frame
			// that is active in the document. Layers with matching names in other data frames are
			// not touched.
			IMxDocument pMxDoc = (IMxDocument)m_application.Document;
			IMap pMap = pMxDoc.FocusMap;

			// Nothing inside the block retries or skips past a failure. If a lookup, DeleteLayer
			// or Delete_Dataset_ST throws, every step after it is left undone and control jumps
			// straight to the catch.
			try
			{
				IFeatureLayer pRoadLayer;
				IFeatureLayer pStreamLayer;
				IFeatureLayer pDisLayer;
				// soilId is the counter for every soil-id loop below and also for the slope-filter
				// loop. Each loop sets it again from its own start value.
				short soilId;

				// The layer is removed from the map before its COM object is released.
				// ReleaseCOMObject frees the runtime wrapper, so the object can no longer be used
				// through this reference.
				if (pInRasterLay != null)
				{
					pMap.DeleteLayer(pInRasterLay);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInRasterLay);
				}

				if (pInImpLayer != null)
				{
					pMap.DeleteLayer(pInImpLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInImpLayer);
				}

				#region Soil depth less than 20in layers
				// This is the only call that deletes from Settings.Rasterfolder. Every other
				// dataset deletion in the method targets Settings.WorkingfolderParent.
				SitingToolUtilities.Delete_Dataset_ST(Settings.Rasterfolder, Resource.RasterCon);
				// The road and stream lookups use the pattern base + Resource.Dis + "_" + appCount
				// + "_" + createdSoilCount. For example, appCount 5 and createdSoilCount 3 give
				// Settings.Roaddata + Resource.Dis + "_5_3". A null result means no layer with
				// that name is in the map, and the matching block below is skipped.
				pRoadLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.Dis + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount), pMap);
				pStreamLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.Dis + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount), pMap);
				if (pWTLayer != null)
				{
					pMap.DeleteLayer(pWTLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWTLayer);
				}

				// The layer is taken out of the map first, and its dataset is then deleted from
				// the working folder under pRoadLayer.Name. The release comes last because Name is
				// read from the object, and the object cannot be used once it has been released.
				if (pRoadLayer != null)
				{
					pMap.DeleteLayer(pRoadLayer);
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pRoadLayer.Name);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRoadLayer);
				}

				// The stream layer goes through the same three steps as the road layer, in the
				// same order: remove it from the map, delete the dataset under its Name, then
				// release it.
				if (pStreamLayer != null)
				{
					pMap.DeleteLayer(pStreamLayer);
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pStreamLayer.Name);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pStreamLayer);
				}

				// The land use, flow, mrlc and slope arguments are handled like the raster and
				// impervious ones: they are removed from the map and released. None of their
				// datasets is deleted here.
				if (pLanduseLayer != null)
				{
					pMap.DeleteLayer(pLanduseLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pLanduseLayer);
				}
				if (pInFlowLayer != null)
				{
					pMap.DeleteLayer(pInFlowLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInFlowLayer);
				}
				if (pInmrlcLayer != null)
				{
					pMap.DeleteLayer(pInmrlcLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInmrlcLayer);
				}
				if (pInSlopeLayer != null)
				{
					pMap.DeleteLayer(pInSlopeLayer);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInSlopeLayer);
				}

				//delete intermediate road, stream, and land use layers

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.BufMax, pMap);
				// These base-name intermediates, which carry no soil id, are only removed from the
				// map in this first part. Their datasets are deleted by name in the dataset
				// section further down. pDisLayer is reused for every lookup, so each check tests
				// only the layer that was just found.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.BufMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.DisMax, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.DisMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.Buf, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				// The bound is inclusive, so a createdSoilCount of 3 visits ids 0, 1, 2 and 3.
				// Each name is the base name + resource name + id + "_" + appCount, with no
				// separator before the id. For example, id 2 and appCount 5 give Settings.Roaddata
				// + Resource.Buf + "2_5".
				//delete road soil depth split layers
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{

					// Each pass tries the suffixes Buf, BufMax, BufMin, DisMax and DisMin with the
					// current soilId and appCount. Any name with no matching layer in the map is
					// simply passed over.
					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.BufMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.BufMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.DisMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata + Resource.DisMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);
				}

				//delete stream's intermediate layers
				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.BufMax, pMap);
				// Stream intermediates follow exactly the same naming as the road ones, with
				// Settings.Streamdata in place of Settings.Roaddata. They are likewise only
				// removed from the map at this point.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.BufMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.DisMax, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.DisMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.Buf, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				//delete stream's soil depth split layers
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					// Stream soil-split layers use the same inclusive loop, from 0 to
					// createdSoilCount, and the same five suffixes as the road loop.
					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.BufMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.BufMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.DisMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.DisMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);
				}

				//delete land use's intermediate layers
				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.BufMax, pMap);
				// Land use intermediates repeat the road and stream pattern with
				// Settings.Landusedata as the base name. At this stage they are only removed from
				// the map.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.BufMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.DisMax, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.DisMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.Buf, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				// Only ids 1 to createdSoilCount are looked up in the map for land use. The
				// dataset loop further down still starts at 0.
				//delete land use's soil depth split layers
				for (soilId = 1; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{

					// Each land use name has the form Settings.Landusedata + suffix + soilId + "_"
					// + appCount. For example, soilId 1 and appCount 5 give Settings.Landusedata +
					// Resource.BufMax + "1_5".
					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.BufMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.BufMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.DisMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata + Resource.DisMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);
				}

				//delete road, stream, and land use merge layers

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_DisMin, pMap);
				// The merged layers take their prefix from strResult, a member of this form, and
				// their suffix from the BB_Filter family of Resource names instead of the Buf and
				// Dis suffixes. These too are only removed from the map here.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_DisMax, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_BufMin, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_BufMax, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter, pMap);
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				//delete merge layers' soil depth split layers
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					// The merged soil-split names use six different suffixes, BB_Filter,
					// BB_Filter_Buf, BB_Filter_BufMax, BB_Filter_BufMin, BB_Filter_DisMax and
					// BB_Filter_DisMin, each followed by soilId + "_" + appCount. For example,
					// soilId 0 and appCount 5 give strResult + Resource.BB_Filter + "0_5".
					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_Buf + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_BufMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_BufMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_DisMax + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);

					pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.BB_Filter_DisMin + Convert.ToString(soilId) + "_" + Convert.ToString(SitingToolGlobal.appCount), pMap);
					if (pDisLayer != null)
						pMap.DeleteLayer(pDisLayer);
				}

				//delete output layer
				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.LayerWholeExtent + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount), pMap);
				// The whole-extent output layer has the same name shape as the road and stream Dis
				// layers. For example, appCount 5 and createdSoilCount 3 give
				// Resource.LayerWholeExtent + "_5_3". It is removed from the map if found, and its
				// dataset is deleted on the next line either way.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);

				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Resource.LayerWholeExtent + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount));

				// From this point on, datasets are deleted purely by name, whether or not a
				// matching layer was found in the map above. The map-removal steps earlier in the
				// method run before any of these deletions.
				pDisLayer = null;

				// These four calls delete the road base-name datasets for BufMax, BufMin, DisMax
				// and DisMin from the working folder. They are the disk side of the road layers
				// that were removed from the map earlier.
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.BufMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.BufMin);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.DisMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.DisMin);

				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					// Here soilId is joined to the string directly instead of through
					// Convert.ToString. String concatenation writes the same decimal digits, so
					// these names match the ones used in the map loops. For example, soilId 2 and
					// appCount 5 give Settings.Roaddata + Resource.Buf + "2_5".
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.BufMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.BufMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.DisMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata + Resource.DisMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
				}


				// Stream datasets are deleted with the same base-name calls and the same inclusive
				// soil-id loop as the road datasets.
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.BufMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.BufMin);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.DisMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.DisMin);
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.BufMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.BufMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.DisMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata + Resource.DisMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
				}



				// The land use datasets are deleted with the same set of calls and the same loop
				// shape as the road and stream datasets.
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.BufMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.BufMin);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.DisMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.DisMin);
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.BufMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.BufMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.DisMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + Resource.DisMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
				}

				// The merged strResult datasets are deleted under the same BB_Filter names that
				// the map section searched for, first the base names and then the soil-split
				// names.
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_DisMin);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_DisMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_BufMin);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_BufMax);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter);
				for (soilId = 0; soilId <= SitingToolGlobal.createdSoilCount; soilId++)
				{
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_Buf + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_BufMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_BufMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_DisMax + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.BB_Filter_DisMin + soilId + "_" + Convert.ToString(SitingToolGlobal.appCount));
				}

				#endregion

				#region Slope Criteria clean up
				//remove slope filter layers from workspace.
				for (soilId = 0; soilId <= SitingToolGlobal.slopeFilterCount; soilId++)
				{
					// The slope filter names put appCount before the loop id, which is the reverse
					// of the soil-split names. For example, appCount 5 and id 2 give
					// "Slope_Filter_5_2". The loop runs from 0 up to slopeFilterCount inclusive
					// and deletes datasets only, with no map lookup.
					SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, "Slope_Filter_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(soilId));
				}
				#endregion

				#region Land Use Outfall Clean up
				//delete land use outfall LO_filter layer
				pDisLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + Resource.LO_Filter, pMap);
				// The LO_Filter result is the last layer removed from the map. Its dataset is
				// deleted on the following line.
				if (pDisLayer != null)
					pMap.DeleteLayer(pDisLayer);
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + Resource.LO_Filter);
				// These three result datasets place underscores on both sides of the label. For
				// example, appCount 5 gives strResult + "_Slope_5", strResult + "_Landuse_5" and
				// strResult + "_LO_5".
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + "_Slope_" + Convert.ToString(SitingToolGlobal.appCount));
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + "_Landuse_" + Convert.ToString(SitingToolGlobal.appCount));
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, strResult + "_LO_" + Convert.ToString(SitingToolGlobal.appCount));
				//Delete intermediate tables
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Imperviousdata + "_Ras");
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Imperviousdata + "_Ras_Join");

				// The land use raster tables follow the same "_Ras" and "_Ras_Join" suffix pattern
				// as the impervious tables just above. They are deleted from the working folder
				// only, with no map lookup.
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.RasterLanduseData + "_Ras");
				SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.RasterLanduseData + "_Ras_Join");
				#endregion

			}
			catch (System.Exception ex)
			{
				// The exception is not rethrown, so the caller carries on as if cleanup had
				// finished. The user sees the message in a box owned by this form with an
				// Information icon, and the same text is written to SitingToolBar.LOGFILE.
				MessageBox.Show(this, "Error at CleanupLayers: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CleanupLayers: " + ex.Message);
			}
		}
		#endregion
	}
}
