/*
 * Renders the environment's queued Line and Sphere shapes as coloured GL lines after this camera
 * renders, then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
	public class Draw : MonoBehaviour {
		
		Material lineMaterial;
		Environment environment ;
		
		void Awake () {
			// The material comes from inline ShaderLab source with alpha blending, no depth writes
			// and no culling, so lines blend over the scene.
			lineMaterial= new Material( "Shader \"Lines/Colored Blended\" {" +
							"SubShader { Pass {" +
							"   BindChannels { Bind \"Color\",color }" +
							"   Blend SrcAlpha OneMinusSrcAlpha   ZWrite Off Cull Off Fog { Mode Off }" +
							"} } }" );
			// HideAndDontSave keeps the runtime material and its shader out of the hierarchy and
			// unsaved.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave ;
		    lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave ;

			environment = (Environment)GameObject.FindGameObjectWithTag("IODAEngine").GetComponent("Environment");
			if(environment == null)
			{
				throw new MissingComponentException("Draw: environment component not found.");
			}
		}
		
		void OnPostRender()
		{
			List<Shape> stbd = environment.shapesToBeDrawn ;
			// The exact-type check means subclasses of Line or Sphere, and any other Shape, are
			// skipped.
			foreach(object s in stbd){
				if(s.GetType().Equals(typeof(Line))){
					Line l = (Line)s ;
					DrawLine(l) ;
				}
				else if(s.GetType().Equals(typeof(Sphere))){
					Sphere o = (Sphere)s ;
					DrawSphere(o) ;
				}
			}
			// Clearing after drawing means shapes last one frame and must be queued again each
			// frame.
			stbd.Clear () ;
		}

		void DrawSphere(Sphere sphere){
			
			//approximating each circle with circleSubdiv - 1 segments
		    int circleSubdiv = 30 ;
			// With 30 subdivisions, each circle uses 29 chords of 2π/29 radians.
			float dAngle = 2*Mathf.PI/(circleSubdiv - 1); 
			lineMaterial.SetPass(0);
			GL.Color(sphere.col);
			GL.Begin (GL.LINES);{
			// Three axis-aligned diameters are drawn first.
			GL.Vertex(Vector3.right*sphere.radius + sphere.center);
			GL.Vertex(Vector3.right*-sphere.radius + sphere.center);
			GL.Vertex(Vector3.forward*sphere.radius + sphere.center);
			GL.Vertex(Vector3.forward*-sphere.radius + sphere.center);
			GL.Vertex(Vector3.up*sphere.radius + sphere.center);
			GL.Vertex(Vector3.up*-sphere.radius + sphere.center);
			float lastEvX = sphere.radius ;
			float lastEvY = 0;
			// Each pass emits one chord on each of three great circles, in the XZ, YZ and XY
			// planes; the previous end point becomes the next start.
			for(int i = 0 ; i < circleSubdiv-1 ; i++)
			{
				float lastSvX = lastEvX;
				float lastSvY = lastEvY;
				lastEvX = Mathf.Cos((i+1)*dAngle)*sphere.radius;
				lastEvY = Mathf.Sin((i+1)*dAngle)*sphere.radius;
				GL.Vertex(sphere.center + new Vector3(lastSvX, 0, lastSvY));
				GL.Vertex(sphere.center + new Vector3(lastEvX, 0, lastEvY));
				GL.Vertex(sphere.center + new Vector3(0, lastSvX, lastSvY));
				GL.Vertex(sphere.center + new Vector3(0, lastEvX, lastEvY));
				GL.Vertex(sphere.center + new Vector3(lastSvX, lastSvY, 0));
				GL.Vertex(sphere.center + new Vector3(lastEvX, lastEvY, 0));
			}}
			GL.End();
		}
		
		void DrawLine(Line line)
		{
			lineMaterial.SetPass (0);
			GL.Color (line.col);
			GL.Begin (GL.LINES);//our bread and butter
				GL.Vertex(line.p1);
				GL.Vertex(line.p2);
			GL.End ();
		}
	}
