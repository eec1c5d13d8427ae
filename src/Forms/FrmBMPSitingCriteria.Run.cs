/*
 * Runs the siting analysis for the BMP types selected on the form, then post-processes the result
 * shapefiles it leaves in the working folder. Generate_Selected_BMPs drives the run: it checks the
 * map, data and work folder, then fills pcolResult through Generate_One_BMP. It unions the results
 * into a composite when more than one came out, splits multipart features into single parts, hides
 * layers that are not results, and reports any type with no output. Every result layer and
 * shapefile name is a base name followed by SitingToolGlobal.appCount, so the union, dissolve,
 * split and visibility steps all depend on that shared counter and on
 * Settings.WorkingfolderParent. Multipart_to_SinglePart replaces a shapefile in place and re-adds
 * it styled by ChangeStyle, and Check_Expression tests whether criterion text is a one-sided
 * comparison or a numeric range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Framework;

using BMPSitingTool.Common;
using BMPSitingTool.Classes;
using BMPSitingTool.Utilities;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.DataManagementTools;

namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : Form
    {
       /// <summary>
       /// Runs the whole analysis for the selected BMP types, collecting result layer names in
       /// pcolResult, plus Resource.Composite when a composite is built. Every early return happens
       /// before the progress bar is shown and before anything is generated.
       /// </summary>
       private void Generate_Selected_BMPs(ref System.Collections.ArrayList pcolResult)
        {
            // The bar's range is the count from ComputeProgressCount; it starts at 0 here and is
            // set straight to the maximum once all processing is done.
            int progress = ComputeProgressCount();
            this.sitingProgressBar.Minimum = 0;
            this.sitingProgressBar.Maximum = progress;
            this.sitingProgressBar.Step = 1;
            AdjustProgressBar(0);

            IMxDocument pMxDocument = (IMxDocument)m_application.Document;
            IMap pMap = pMxDocument.FocusMap;
            bool blnContinue = true;
            // Settings is reloaded from the settings file before any check, so the dataset
            // validation and the working folder paths below use its current values.
            Settings.LoadSettings(Settings.SitingToolSettingsFile);
            IFeatureLayer pFeatureLayer = null;

            string strBMPType = "";

            // A map layer named after a selected type without a run number, or one named
            // Resource.Composite, stops the run before any data is touched; the user has to delete
            // it first.
            foreach (var item in _selectedBMPType.SelectedBMP)
            {
                strBMPType = GetBMPLayerNameFromTypeName(item.ToString());

                pFeatureLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strBMPType, pMap);
                if (pFeatureLayer != null)
                {
                    System.Windows.Forms.MessageBox.Show(this, "Please delete the analysis layer \"" + pFeatureLayer.Name + "\" and proceed.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                pFeatureLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.Composite, pMap);
                if (pFeatureLayer != null)
                {
                    System.Windows.Forms.MessageBox.Show(this, "Please delete the analysis layer \"" + pFeatureLayer.Name + "\" and proceed.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            // Data availability, the work folder and dataset validation are checked in this order,
            // and any failure ends the run with nothing generated.
            if (!CheckData_Availability())
            {
                blnContinue = false;
                return;
            }

            if (!CreateWorkfolder())
            {
                blnContinue = false;
                return;
            }

            pMxDocument = (IMxDocument)m_application.Document;
            pMap = pMxDocument.FocusMap;

            blnContinue = SitingToolUtilities.ValidateDatasets_ST(true, pMap, Settings); // always validates all datasets
            if (blnContinue==false)
                return;

            // createdSoilCount is raised by one before each Check_Criteria call; any failed
            // criterion ends the run before any type is generated.
            foreach (var item in _selectedBMPType.SelectedBMP)
            {
                SitingToolGlobal.createdSoilCount++;
                if (!Check_Criteria(item.ToString()))
                {
                    blnContinue=false;
                    return;
                }
            }

            sitingProgressBar.Show();

            // Both counters are reset so the generation loop below numbers the types from 1 again.
            SitingToolGlobal.createdSoilCount = 0;
            SitingToolGlobal.slopeFilterCount = 0;

            pMxDocument = (IMxDocument)m_application.Document;
            pMap = pMxDocument.FocusMap;

            // Each type sees createdSoilCount and slopeFilterCount equal to its 1-based position
            // when Generate_One_BMP runs; for example, the third selected type sees 3 and 3.
            foreach (var item in _selectedBMPType.SelectedBMP)
            {
                SitingToolGlobal.createdSoilCount++;
                SitingToolGlobal.slopeFilterCount++;

                Generate_One_BMP(item.ToString(), ref pcolResult);
            }

            // Create Composite
            if (pcolResult.Count >1)
            {
                // The composite is built only from two or more results, because it unions them
                // pairwise. Resource.Composite is added afterwards so Turn_Off_Layers keeps the
                // composite layer visible, since that layer is named Resource.Composite plus the
                // run number.
                Create_Composite_Layer(pcolResult);
                pcolResult.Add(Resource.Composite);
            }

            // Each type's own result layer, named with the run number, is removed from the map,
            // and its shapefile is split into single parts, which adds it back.
            foreach (var item in _selectedBMPType.SelectedBMP)
            {
                strBMPType = GetBMPLayerNameFromTypeName(item.ToString());
                pFeatureLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strBMPType + Convert.ToString(SitingToolGlobal.appCount), pMap);
                if (pFeatureLayer != null) 
                {
                    // As for the composite, the layer goes before the split replaces its shapefile.
                    pMap.DeleteLayer(pFeatureLayer);
                    Multipart_to_SinglePart(pFeatureLayer.Name);               
                }
            }

            // The bar jumps to its maximum however many steps were reported during generation.
            AdjustProgressBar(progress);
            FinalCleanupLayers();

            if (blnContinue)
            {
                Turn_Off_Layers(pcolResult);

                // Check BMP for empty result
                System.Collections.IEnumerator item = _selectedBMPType.SelectedBMP.GetEnumerator();
                item.Reset();
                string strEmptyBMP="";
                while (item.MoveNext())
                {
                    strBMPType = GetBMPLayerNameFromTypeName(item.Current.ToString());
                    if (!pcolResult.Contains(strBMPType))
                    {
                        strEmptyBMP = strEmptyBMP + "\n" + item.Current.ToString();
                    }
                }
                if (strEmptyBMP !="")
                {
                    System.Windows.Forms.MessageBox.Show(this, "No result generated for the following BMPs: " + strEmptyBMP, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // The completion message is shown even when some types produced nothing.
                System.Windows.Forms.MessageBox.Show(this, "Analysis completed.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                 sitingProgressBar.Hide();
            }
        }

        /// <summary>
        /// Unions this run's result shapefiles one at a time, renames the BMP fields of the last
        /// union to numbered names, dissolves on those fields into Composite plus appCount, then
        /// splits that into single parts and renders it by unique values. Errors are shown and
        /// logged, not rethrown, so the caller carries on and still adds Composite to its list.
        /// </summary>
        private void Create_Composite_Layer(System.Collections.ArrayList pcolResult)
        {
           IMxDocument pMxDocument = (IMxDocument)m_application.Document;
            IMap pMap = pMxDocument.FocusMap;

            IFeatureLayer pFeatLyr=null;

            string strIn=null;
            try
            {      
            
            // This loop only counts entries to build the dissolve field list: Resource.BMP first,
            // then Resource.BMPforComposite with _1, _2 and so on. Three results give
            // Resource.BMP;X_1;X_2, where X is Resource.BMPforComposite.
            System.Collections.IEnumerator item = pcolResult.GetEnumerator(); 
            int i=0;
            string strBMPnames=null;

            strIn="''";
            strBMPnames = Resource.BMP;
            while (item.MoveNext())
            {
                
            if (i > 0)
            {
                strBMPnames = strBMPnames + ";" + Resource.BMPforComposite + "_" + i;
            }
            i = i + 1;   
            }

            
            // Union1 and the previous run's composite (appCount - 1) are deleted from the working
            // folder if they exist and can be deleted.
            IDataset pDSfeatLyr = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Resource.Union + "1") as IDataset;
            if (pDSfeatLyr !=null)
            {
                if(pDSfeatLyr.CanDelete()==true)
                pDSfeatLyr.Delete();
            }

            pDSfeatLyr = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Resource.Composite + Convert.ToString(SitingToolGlobal.appCount-1)) as IDataset;
            if (pDSfeatLyr !=null)
            {
                if(pDSfeatLyr.CanDelete()==true)
                    pDSfeatLyr.Delete();
            }

            
            // The enumerator is put back on the first entry; one more advance further down leaves
            // the loop below starting at the third entry.
            item.Reset();
            item.MoveNext();
            // to get first item - 1st union
            strIn = strIn + "; '" + Settings.WorkingfolderParent + "\\" + pcolResult[0] + Convert.ToString(SitingToolGlobal.appCount) + Resource.ShapeFileExt + "' ''";
            // The second path is added only when a second result exists; Generate_Selected_BMPs
            // calls this method only with two or more.
            if (pcolResult.Count > 1)
            strIn = strIn + "; '" + Settings.WorkingfolderParent + "\\" + pcolResult[1] + Convert.ToString(SitingToolGlobal.appCount) + Resource.ShapeFileExt + "' ''";

            // remove the first ';' - for processing bec of ''
            strIn = strIn.Substring(4);
            // strIn begins as "''", and each path is added as "; 'path' ''", a quoted path with an
            // empty rank, so Substring(4) cuts the leading "''; " and leaves "'p0' ''; 'p1' ''".
            Geoprocessor gp = new Geoprocessor();
            Union union = new Union();
            union.in_features = strIn;
            // The first union writes Union plus appCount, and the loop numbers on from appCount +
            // 1, each step reading the previous union. With appCount 1 and four results: Union1 =
            // r0 ∪ r1, Union2 = Union1 ∪ r2, Union3 = Union2 ∪ r3. The final union is always
            // Union(itemcount - 1).
            union.out_feature_class = Settings.WorkingfolderParent + "\\" + Resource.Union + Convert.ToString(SitingToolGlobal.appCount) + Resource.ShapeFileExt;
            union.gaps = Resource.GAPS; // GAPS
            union.join_attributes = Resource.ALL;

            gp.Execute(union, null);

            strIn = "''";
            int pos=2;
            int itemcount = SitingToolGlobal.appCount + 1;

            // Skips the second entry, which is already in the first union; pos indexes the same
            // entry the enumerator is on.
            if (pcolResult.Count >= 2)
            item.MoveNext(); // to get second item BMP

            while (item.MoveNext()) // to get 3rd onwards til end is null
            {
                 strIn = "'" + Settings.WorkingfolderParent + "\\" + Resource.Union + Convert.ToString(itemcount - 1) + Resource.ShapeFileExt + "' ''; '" + Settings.WorkingfolderParent + "\\" + Convert.ToString(pcolResult[pos]) + Convert.ToString(SitingToolGlobal.appCount) + Resource.ShapeFileExt + "' ''";

                union.in_features = strIn;
                union.out_feature_class = Settings.WorkingfolderParent + "\\" + Resource.Union + itemcount + Resource.ShapeFileExt;
                union.gaps = Resource.GAPS; // GAPS
                union.join_attributes = Resource.ALL;

                gp.Execute(union, null);

                // After each union, the previous intermediate union's layer, if it is in the map,
                // is removed and its dataset deleted; the dataset is deleted only when the layer
                // was found.
                pFeatLyr = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.Union + Convert.ToString(itemcount - 1), pMap);
                if (pFeatLyr != null)
                {
                    pMxDocument = (IMxDocument)m_application.Document;
                    pMap = pMxDocument.FocusMap;
                    pMap.DeleteLayer(pFeatLyr);
                    
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Resource.Union + Convert.ToString(itemcount - 1));
                }
                itemcount = itemcount + 1;
                pos = pos + 1;
           
            }

            // Any composite already present for this run number is deleted before the dissolve
            // writes a new one.
            pDSfeatLyr = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Resource.Composite + (SitingToolGlobal.appCount)) as IDataset;
            if (pDSfeatLyr !=null)
            {
                if(pDSfeatLyr.CanDelete()==true)
                    pDSfeatLyr.Delete();
            }

            IFeatureLayer pUnionFeatLyr=null;
            pUnionFeatLyr = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Resource.Union + Convert.ToString(itemcount - 1));
            IFields pFieldsUnion = null;
            pFieldsUnion = pUnionFeatLyr.FeatureClass.Fields;
            int fieldcount = 0;
            int newcounter=1;

            // Fields are walked from last to first and read again on each pass, so a rename made
            // by updateColumnName on the previous pass is reflected. Each field whose name
            // contains Resource.BMPforComposite is renamed to that text plus _1, _2 and so on, in
            // the order found from the end; the dissolve field list names these.
            for (fieldcount = (pFieldsUnion.FieldCount - 1); fieldcount >= 0; fieldcount--)
            {
                pFieldsUnion = pUnionFeatLyr.FeatureClass.Fields;
                if (pFieldsUnion.get_Field(fieldcount).Name.Contains(Resource.BMPforComposite))
                {
                    updateColumnName(pUnionFeatLyr, pFieldsUnion.get_Field(fieldcount).Name, Resource.BMPforComposite + "_" + Convert.ToString(newcounter));
                    newcounter++;
                }
            }

            // Features sharing the same combination of values in the listed BMP fields are merged
            // into one feature of the composite, with multi_part taken from Resource.multiPART.
            Dissolve dissolve = new Dissolve();
			dissolve.in_features = Resource.Union + Convert.ToString(itemcount - 1);
            dissolve.out_feature_class = Settings.WorkingfolderParent + "\\" + Resource.Composite + SitingToolGlobal.appCount + Resource.ShapeFileExt;
			dissolve.dissolve_field = strBMPnames;
			dissolve.multi_part = Resource.multiPART;

            gp.Execute(dissolve, null);           

            // The last union is removed from the map and deleted once the dissolve has written the
            // composite.
            pFeatLyr = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.Union + Convert.ToString(itemcount - 1), pMap);
            if (pFeatLyr != null)
            {
                pMap.DeleteLayer(pFeatLyr);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Resource.Union + Convert.ToString(itemcount - 1));
            }

            ILayer pInLayer = null;
            pInLayer = SitingToolUtilities.GetInputFeatureLayer(Resource.Composite + SitingToolGlobal.appCount, pMap);
            if (pInLayer != null)
            {
                pMap.DeleteLayer(pInLayer);
            }
            
            Multipart_to_SinglePart(Resource.Composite + SitingToolGlobal.appCount);

            // Finds the layer the split added back and colors it by the unique value combinations
            // of the BMP fields in strBMPnames.
            pFeatLyr = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.Composite + SitingToolGlobal.appCount, pMap);
            SitingToolUtilities.RenderUniqueValueFillSymbol_ST(pFeatLyr, strBMPnames, "Result");

            pMxDocument = (IMxDocument)m_application.Document;
            pMxDocument.ActiveView.ContentsChanged();
            pMxDocument.UpdateContents();
            pMxDocument.ActiveView.Refresh();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(this, "Error at Create_Composite_Layer: " + err.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Create_Composite_Layer: " + err.Message);
            }
            finally
            {
                if (pFeatLyr != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatLyr);
            }
        }	

        /// <summary>
        /// Hides every map layer that is not one of this run's results, whose names are those in
        /// pcolResult followed by the run number. A null list leaves the map unchanged.
        /// </summary>
        private void Turn_Off_Layers(System.Collections.ArrayList pcolResult)
        {
            IMxDocument pMxDocument = (IMxDocument)m_application.Document;
            IMap pMap = pMxDocument.FocusMap;
            short lngMapIndex = 0;

            try
            {
                if (pcolResult == null)
                    return;

                // A layer stays visible only if its name equals some entry followed by the run
                // number; with appCount 3, entry "X" keeps layer "X3", and Resource.Composite
                // keeps the composite layer.
                for (lngMapIndex = 0; lngMapIndex <= pMap.LayerCount - 1; lngMapIndex++)
                {
                    //Turn off specified layer.
                   if (!pcolResult.Cast<object>().Any(r => r + Convert.ToString(SitingToolGlobal.appCount) == pMap.get_Layer(lngMapIndex).Name))
                    {
                        pMap.get_Layer(lngMapIndex).Visible = false;
                    }
                }
                //Refresh map display.
                IActiveView pactiveview;
                pactiveview = (IActiveView)pMap;
                pactiveview.Refresh();
                pMxDocument.UpdateContents();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(this,"Error at Turn_Off_Layers: " + err.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Turn_Off_Layers: " + err.Message);
            }
        }		
       /// <summary>
       /// Replaces the working-folder shapefile strShapeFileName with a single-part copy. It writes
       /// the copy with the Resource.Single suffix, deletes the original, renames the copy back to
       /// the original name, drops ORIG_FID, and adds the result to the map as a new visible layer
       /// styled by ChangeStyle. Failures are shown and logged, not rethrown.
       /// </summary>
       private void Multipart_to_SinglePart(string strShapeFileName)
        {
            IMxDocument pMxDocument = (IMxDocument)m_application.Document;
            IMap pMap = pMxDocument.FocusMap;

            ESRI.ArcGIS.Carto.ILayer pInLayer = null;
            ESRI.ArcGIS.Carto.IFeatureLayer pInFeatLyr = null;

            IFeatureClass pOutputFC = default(IFeatureClass);
            Geoprocessor gp = new Geoprocessor();
            try
            {
                 
            MultipartToSinglepart multipartToSinglepart = new MultipartToSinglepart();
            multipartToSinglepart.in_features = Settings.WorkingfolderParent + "/" + strShapeFileName + Resource.ShapeFileExt;
            multipartToSinglepart.out_feature_class = Settings.WorkingfolderParent + "/" + strShapeFileName + Resource.Single + Resource.ShapeFileExt;
            gp.Execute(multipartToSinglepart, null);


            // Any map layer on the single-part copy is removed before that file is renamed.
            pInLayer = SitingToolUtilities.GetInputFeatureLayer(strShapeFileName + Resource.Single, pMap);
            if (pInLayer != null)
                pMap.DeleteLayer(pInLayer);

            // The original must be gone before the rename, because the renamed copy takes its
            // name.
            SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent,strShapeFileName);
                     

            Rename rename =new Rename();
            rename.in_data = strShapeFileName + Resource.Single + Resource.ShapeFileExt;
            rename.out_data = strShapeFileName + Resource.ShapeFileExt;
            // Rename is given bare file names, so the geoprocessor's workspace is set to the
            // working folder first.
            gp.SetEnvironmentValue("workspace", Settings.WorkingfolderParent);
            gp.Execute(rename, null);
            
            pOutputFC = SitingToolUtilities.OpenShapeFile(Settings.WorkingfolderParent, strShapeFileName);                 

            string strFieldName = null;
            int iField = 0;

            // The split tool records each part's source feature in ORIG_FID; that field is deleted
            // when present.
            strFieldName = "ORIG_FID";
                        
            iField = pOutputFC.Fields.FindField(strFieldName);

            if (iField >= 0)
            {
                pOutputFC.DeleteField(pOutputFC.Fields.get_Field(iField));
            }

            pInFeatLyr = new FeatureLayerClass();
            pInFeatLyr.FeatureClass = pOutputFC;
            pInFeatLyr.Name = strShapeFileName;
            pInFeatLyr.Visible = true;
            pMap.AddLayer(pInFeatLyr);
            ChangeStyle(pInFeatLyr);
           
         }
         catch (Exception err)
         {
             System.Windows.Forms.MessageBox.Show(this,"Error at Multipart_to_SinglePart: " + err.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
             Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Multipart_to_SinglePart: " + err.Message);
         }
         finally 
         { 
                if (pOutputFC != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutputFC);
                if (pInLayer != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInLayer);
                if (pInFeatLyr != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInFeatLyr);
         } 
        }

        /// <summary>
        /// Gives the layer a single-symbol lime renderer chosen by geometry: X markers of size 12
        /// for points, dash-dot-dot lines of width 1, and a solid fill with a zero-width black
        /// outline for polygons. It then refreshes the table of contents and zooms the map to the
        /// layer. Other geometry types return before the renderer is set, leaving the layer's
        /// symbology unchanged.
        /// </summary>
        private void ChangeStyle(IFeatureLayer pFeatLyr)
        {
            IMxDocument pMxDocument;
            pMxDocument = (IMxDocument)m_application.Document;
            IMap pMap = pMxDocument.FocusMap;
            IRgbColor pColor = null;
            ISymbol pSymbol = null;
            ISimpleMarkerSymbol pMarkerSym = null;
            ISimpleLineSymbol pLineSym = null;
            ISimpleFillSymbol pFillSym = null;
            ISimpleLineSymbol pOutlineSymbol = null;
            try
            {
            pColor = new RgbColor();
            pColor.RGB = ColorTranslator.ToOle(System.Drawing.Color.Black);
            pOutlineSymbol = new SimpleLineSymbol();
            pOutlineSymbol.Color = pColor;
            pOutlineSymbol.Width = 0.0;
            pColor.RGB = ColorTranslator.ToOle(System.Drawing.Color.Lime);
            // Set the symbol type based on the theme geometry type.
            switch (pFeatLyr.FeatureClass.ShapeType)
            {
                case esriGeometryType.esriGeometryPoint:
                    pMarkerSym = new SimpleMarkerSymbol();
                    pMarkerSym.Size = 12;
                    pMarkerSym.Color = pColor;
                    pMarkerSym.Style = esriSimpleMarkerStyle.esriSMSX;
                    pSymbol = (ISymbol)pMarkerSym;
                    break;
                case esriGeometryType.esriGeometryPolyline:
                    pLineSym = new SimpleLineSymbol();
                    pLineSym.Width = 1;
                    pLineSym.Color = pColor;
                    pLineSym.Style = esriSimpleLineStyle.esriSLSDashDotDot;
                    pSymbol = (ISymbol)pLineSym;                    
                    break;
                case esriGeometryType.esriGeometryPolygon:
                    pFillSym = new SimpleFillSymbol();
                    pFillSym.Color = pColor;
                    pFillSym.Style = esriSimpleFillStyle.esriSFSSolid;
                    pFillSym.Outline = pOutlineSymbol;
                    pSymbol = (ISymbol)pFillSym;
                    break;
                default:
                    return;
            }

            IFeatureRenderer pRenderer = null;
            pRenderer = new SimpleRenderer();
                        
            ISimpleRenderer pSimpleRenderer = null;
            pSimpleRenderer = (ISimpleRenderer) pRenderer;
            pSimpleRenderer.Symbol = pSymbol;
            IGeoFeatureLayer pGeoFeatureLayer = null ;
            pGeoFeatureLayer = (IGeoFeatureLayer)pFeatLyr;
            pGeoFeatureLayer.Renderer = pRenderer;
            IMapFrame pMapFrame = null;
            pMapFrame = new MapFrame();
            pMapFrame.Map = pMap;
            pMxDocument.CurrentContentsView.Refresh(0);
            IActiveView pAv = (IActiveView)pMap;
            // The map extent is set to the layer's area of interest, so the view zooms to the new
            // layer.
            pAv.Extent = pFeatLyr.AreaOfInterest;
            pAv.Refresh();
          
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(this,"Error at ChangeStyle: " + err.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at ChangeStyle: " + err.Message);
            }
            finally
            {
                if (pColor != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pColor);
                if (pSymbol != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pSymbol);
                if (pMarkerSym != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pMarkerSym);
                if (pLineSym != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pLineSym);
                if (pFillSym != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFillSym);
                if (pOutlineSymbol != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutlineSymbol);
            }
        }

        /// <summary>
        /// Returns true when the trimmed expression passes at least one of the independent checks.
        /// Those checks are: text after a '&gt;' is numeric, text after a '&lt;' is numeric, or,
        /// when bCanBeRange is true, text on both sides of the first '-' is numeric. No tested
        /// value may contain a minus sign. For example, "&gt;5" and "10-20" pass; "10-20-30" fails,
        /// because "20-30" contains '-'.
        /// </summary>
        private bool Check_Expression(string strExp, bool bCanBeRange)
        {
            bool bValid = false;
            string strValue = null;
            int nCharPos = 0;
            string strValue2 = null;
            try
            {
                //Check if exp is >
                strExp = strExp.Trim();
                nCharPos = strExp.Trim().IndexOf('>');
                if (nCharPos >= 0)
                {
                    strValue = strExp.Trim().Substring(nCharPos + 1);
                    if (SitingToolUtilities.IsNumeric(strValue) & !(strValue.Contains('-')))
                    {
                        bValid = true;
                    }
                }
                // Check if exp is <
                nCharPos = strExp.Trim().IndexOf('<');
                if (nCharPos >= 0)
                {
                        strValue = strExp.Trim().Substring(nCharPos + 1);
                        if (SitingToolUtilities.IsNumeric(strValue) & !(strValue.Contains('-')))
                        {
                            bValid = true;
                        }
                }
                // Check if exp is a range
                if (bCanBeRange == true)
                {
                    // A '-' at position 0, as in "-5", is not taken as a range, because a range
                    // needs at least one character before the dash.
                    nCharPos = strExp.Trim().IndexOf('-');
                    if (nCharPos >= 1)
                    {
                        strValue = strExp.Substring(0, nCharPos);
                        strValue2 = strExp.Substring(nCharPos+1);
                        if (SitingToolUtilities.IsNumeric(strValue) &  !(strValue.Contains('-')) & SitingToolUtilities.IsNumeric(strValue2) & !(strValue2.Contains('-')))
                        {
                            bValid = true;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(this,"Error at Check_Expression: " + err.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Check_Expression: " + err.Message);
            }

            // If an exception occurs, the value set by the checks before it is returned.
            return bValid;
        }
    }
}
