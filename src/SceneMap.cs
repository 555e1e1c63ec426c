/*
 * Splits the background area into a CountWidth by CountHeight grid and finds 8-connected routes
 * across it. A cell is marked blocked when one of its corners falls inside a zone collider or
 * outside the background polygon. Pathfinding rebuilds the grid, runs a breadth-first wavefront
 * from the start that writes step counts into mapGrid, walks those counts back from the end, then
 * straightens the route twice with OptimizePath. mapGrid, the corners and the cell sizes are
 * shared state: Initialize must run before pathfinding or coordinate conversion, and each search
 * overwrites the grid. OnDrawGizmos recomputes the geometry itself to draw the grid in the editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneMap : MonoBehaviour
{
    /// <summary>
    /// Only ON lets OnDrawGizmos draw the grid and the blocked-cell crosses; OFF skips all drawing.
    /// </summary>
    public DbugMode debugMode = DbugMode.ON;
    public bool debugDrawPath = false;

    /// <summary>
    /// Grid cell coordinate on a route, with x as the column and y as the row. Pathfinding and
    /// OptimizePath set isControlPoint to true on kept turning points and false on cells filled in
    /// along straight runs.
    /// </summary>
    public class PathPoint
    {
        public int x;
        public int y;

        public bool isControlPoint = false;
        public Vector2 finalPoint;
        public Vector2 directionToNextControlPoint;

        public PathPoint(int _x, int _y)
        {
            this.x = _x;
            this.y = _y;
        }
    }

    /// <summary>
    /// Cell states stored in mapGrid. During a search the grid also holds values above START: each
    /// reached cell gets its neighbour's value plus one, so its value is its step count from the
    /// start plus START.
    /// </summary>
    enum cell
    {
        FULL = -1,
        EMPTY = 0,
        START = 1,
    }

    public enum DbugMode
    {
        ON,
        OFF
    }

    // количество ячеек сетки по ширине
    public int CountWidth = 10;
    // количество ячеек сетки по высоте
    public int CountHeight = 10;
    // задник сцены, определяет размеры сцены и колайдер для расчета траетории
    public GameObject backgroundObject;
    public List<PolygonCollider2D> Colliders;

    // полигональный collider заднего фона
    private PolygonCollider2D areaPolygonCollider;

    #region Вершины background
    // вершины background
    Vector2 bottomLeft;
    /// <summary>
    /// The four corners are placed around the world origin from the renderer's half-extents, so the
    /// grid spans -width..width and -height..height whatever the background's own position;
    /// bottomLeft is the origin of every grid-to-world conversion.
    /// </summary>
    Vector2 bottomRight;
    Vector2 topLeft;
    Vector2 topRight;
    #endregion

    // размер ячейки |
    float sizeItemH;

    // размер ячейки -
    float sizeItemW;


    // массив состояния ячеек
    cell[,] mapGrid;

    // высота background (оси Y)
    float heightBackground;

    // ширина background (оси X)
    float widthBackground;

    /// <summary>
    /// Returns the half-width, the renderer extent on X, set by Initialize or OnDrawGizmos, not the
    /// full width.
    /// </summary>
    public float GetWidth()
    {
        return widthBackground;
    }

    // инициализация
    public void Initialize()
    {
        if (backgroundObject == null)
        {
            Debug.LogErrorFormat("Object reference not set {0} the object {1}", "backgroundObject", "Scene");
        }

        //collider ограничивающий область для перемещения
        areaPolygonCollider = backgroundObject.GetComponent<PolygonCollider2D>();
        if (areaPolygonCollider == null)
        {
            Debug.LogErrorFormat("Not available component {0} the object {1}", "PolygonCollider2D", "backgroundObject");
        }

        //Получаем рендерер объекта, для расчета вершин объекта в мировых координатах
        Renderer _renderer = backgroundObject.GetComponent<Renderer>();
        if (_renderer == null)
        {
            Debug.LogErrorFormat("Not available component {0} the object {1}", "Renderer", "backgroundObject");
        }

        // Extents are half-sizes, so extents of 5 by 3 give corners (-5,-3) and (5,3).
        heightBackground = _renderer.bounds.extents.y;
        widthBackground = _renderer.bounds.extents.x;

        bottomLeft = new Vector2(-widthBackground, -heightBackground);//левая нижняя вершина
        bottomRight = new Vector2(widthBackground, -heightBackground);//правая нижняя вершина
        topLeft = new Vector2(-widthBackground, heightBackground); //левая верхняя вершина
        topRight = new Vector2(widthBackground, heightBackground); //правая верхняя вершина


        // Cell size is the full span over the count: a height extent of 3 with CountHeight 10
        // gives 6/10 = 0.6 per row.
        sizeItemH = topLeft.y * 2 / CountHeight;
        sizeItemW = topRight.x * 2 / CountWidth;

        // The grid is indexed [column, row] and starts all EMPTY until DefinitionCollidersArray
        // fills it. The loops use the current counts, so changing CountWidth or CountHeight needs
        // another Initialize for the array to match.
        mapGrid = new cell[CountWidth, CountHeight];
    }

    /// <summary>
    /// Rebuilds mapGrid from scratch and erases any wavefront values an earlier search left, which
    /// is why every search and every straightening pass calls it first. A cell stays EMPTY only
    /// when all four of its corners lie inside the background polygon and none lies inside any zone
    /// collider; only the corners are tested.
    /// </summary>
    private void DefinitionCollidersArray()
    {
        //Итак, разбиваем в начале сцену на все ячейки
        for (int i = 0; i < CountWidth; i++)
        {
            for (int j = 0; j < CountHeight; j++)
            {
                mapGrid[i, j] = cell.EMPTY;
            }
        }

        //далее, анализируем все ячейки
        for (int iW = 0; iW < CountWidth; iW++)
        {
            for (int iH = 0; iH < CountHeight; iH++)
            {

                // расчет вершин прямоугольника ячейки
                Vector2 pointLeftBottom = new Vector2(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * iH);
                // Cell (iW, iH) spans from bottomLeft + (iW*w, iH*h) to the next multiples. With
                // bottomLeft (-5,-3), w 1 and h 0.6, cell (2,1) runs from (-3,-2.4) to (-2,-1.8).
                Vector2 pointRightTop = new Vector2(bottomLeft.x + sizeItemW * (iW + 1), bottomLeft.y + sizeItemH * (iH + 1));
                Vector2 pointLeftTop = new Vector2(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * (iH + 1));
                Vector2 pointRightBottom = new Vector2(bottomLeft.x + sizeItemW * (iW + 1), bottomLeft.y + sizeItemH * iH);

                // состояние cell - занято
                List<PolygonCollider2D> lZones = Main.scene.GetZoneColliders();
                // Zone colliders are fetched from Main.scene again for every cell; a null list
                // means only the background border blocks cells.
                if (lZones != null)
                {
                    for (int id = 0; id < lZones.Count; id++)
                    {
                        //проверим пересекается ли ячейка с каким-либо объектом
                        //также в каждых точках ячейки проверяем принадлежность объекту
                        if (lZones[id].OverlapPoint(pointLeftBottom) || lZones[id].OverlapPoint(pointRightTop)
                            || lZones[id].OverlapPoint(pointLeftTop) || lZones[id].OverlapPoint(pointRightBottom))
                        //если пересекается то помечает ячейку как занятую
                        {
                            mapGrid[iW, iH] = cell.FULL;
                        }
                    }
                }

                //Проверка что cell не за border backGround. 
                if (!areaPolygonCollider.OverlapPoint(pointLeftBottom) || !areaPolygonCollider.OverlapPoint(pointRightTop)
                            || !areaPolygonCollider.OverlapPoint(pointLeftTop) || !areaPolygonCollider.OverlapPoint(pointRightBottom))
                {
                    // Any corner outside the background polygon blocks the cell, even when no zone
                    // touches it.
                    mapGrid[iW, iH] = cell.FULL;
                }
            }
        }
    }

    //Метод прорисовки линии для отладки
    private void DrawLine(Vector2 a_from, Vector2 a_to, Color a_color)
    {
        Gizmos.color = a_color;
        Gizmos.DrawLine(a_from, a_to);
    }
    /// <summary>
    /// Draws an X across cell (a_iW, a_iH) along its two diagonals in world space; the return value
    /// is always false.
    /// </summary>
    private bool SetItem(int a_iW, int a_iH, Color a_color)
    {
        //рисуем крест в ячейке
        DrawLine(
            new Vector2(bottomLeft.x + sizeItemW * a_iW, bottomLeft.y + sizeItemH * a_iH),
            new Vector2(bottomLeft.x + sizeItemW * (a_iW + 1), bottomLeft.y + sizeItemH * (a_iH + 1)), a_color);
        DrawLine(
            new Vector2(bottomLeft.x + sizeItemW * a_iW, bottomLeft.y + sizeItemH * (a_iH + 1)),
            new Vector2(bottomLeft.x + sizeItemW * (a_iW + 1), bottomLeft.y + sizeItemH * a_iH), a_color);


        return false;
    }

    //Метод прорисовки сетки для отладки
    public void OnDrawGizmos()
    {
        //Только для отладки - включение/выключение
        if (debugMode == DbugMode.ON)
        {
            //collider ограничивающий область для перемещения
            areaPolygonCollider = backgroundObject.GetComponent<PolygonCollider2D>();

            //Получаем рендерер объекта, для расчета вершин объекта в мировых координатах
            Renderer _renderer = backgroundObject.GetComponent<Renderer>();

            // The geometry is recomputed here from the renderer, so the editor can draw the grid
            // before Initialize runs. It also overwrites the fields Initialize set, using the
            // current bounds.
            heightBackground = _renderer.bounds.extents.y;
            widthBackground = _renderer.bounds.extents.x;

            bottomLeft = new Vector2(-widthBackground, -heightBackground);//левая нижняя вершина
            bottomRight = new Vector2(widthBackground, -heightBackground);//правая нижняя вершина
            topLeft = new Vector2(-widthBackground, heightBackground); //левая верхняя вершина
            topRight = new Vector2(widthBackground, heightBackground); //правая верхняя вершина

            sizeItemH = topLeft.y * 2 / CountHeight;
            sizeItemW = topRight.x * 2 / CountWidth;

            //отрисовка всех линий
            for (int i = 1; i < CountHeight; i++)
            {
                // Only interior lines are drawn, with i from 1 to Count-1; the outer border gets
                // no line.
                DrawLine(
                    new Vector2(bottomLeft.x, bottomLeft.y + sizeItemH * i),
                    new Vector2(bottomRight.x, bottomRight.y + sizeItemH * i), Color.white);
            }
            for (int i = 1; i < CountWidth; i++)
            {
                DrawLine(
                    new Vector2(bottomLeft.x + sizeItemW * i, bottomLeft.y),
                    new Vector2(topLeft.x + sizeItemW * i, topLeft.y), Color.white);
            }
            //отрисовка линий по ячейкам
            for (int iW = 0; iW < CountWidth; iW++)
            {
                for (int iH = 0; iH < CountHeight; iH++)
                {
                    DrawLine(
                        new Vector3(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * iH, -10),
                        new Vector3(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * iH, 10), Color.red);
                    
                    //отрисовка крестов на ячейках, пересекающий колайдер
                    Vector2 pointLeftBottom = new Vector2(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * iH);
                    Vector2 pointRightTop = new Vector2(bottomLeft.x + sizeItemW * (iW + 1), bottomLeft.y + sizeItemH * (iH + 1));
                    Vector2 pointLeftTop = new Vector2(bottomLeft.x + sizeItemW * iW, bottomLeft.y + sizeItemH * (iH + 1));
                    Vector2 pointRightBottom = new Vector2(bottomLeft.x + sizeItemW * (iW + 1), bottomLeft.y + sizeItemH * iH);

                    //Цикл пересечения сцены и колайдера
                    List<PolygonCollider2D> lZones = Main.scene.GetZoneColliders();
                    // Blocked cells are found by the same corner rule as DefinitionCollidersArray
                    // but are only drawn, and mapGrid is left untouched. A cell hit by several
                    // zones is crossed several times.
                    if (lZones != null)
                    {
                        for (int id = 0; id < lZones.Count; id++)
                        {
                            if (lZones[id].OverlapPoint(pointLeftBottom) || lZones[id].OverlapPoint(pointRightTop)
                                || lZones[id].OverlapPoint(pointLeftTop) || lZones[id].OverlapPoint(pointRightBottom))
                            {
                                SetItem(iW, iH, Color.red);
                            }
                        }
                    }

                    if (!areaPolygonCollider.OverlapPoint(pointLeftBottom) || !areaPolygonCollider.OverlapPoint(pointRightTop)
                            || !areaPolygonCollider.OverlapPoint(pointLeftTop) || !areaPolygonCollider.OverlapPoint(pointRightBottom))
                    {
                        SetItem(iW, iH, Color.red);
                    }
                }
            }
        }
    }

    //Рекурсивная функция поиска кратчайшего пути
    private bool FindPoint(PathPoint a_point, PathPoint a_endPoint, out PathPoint out_pointEnd, bool fRetEnd)
    {
        // Breadth-first wavefront over 8 neighbours starting at a_point, one ring per pass of the
        // outer loop, capped at CountWidth*CountHeight passes, which is as many rings as there are
        // cells. With fRetEnd false it spreads only into EMPTY cells, writes parent value plus one
        // into mapGrid, and returns true once a_endPoint is in the current ring; out_pointEnd
        // stays null. With fRetEnd true it spreads through FULL cells instead and returns, in
        // out_pointEnd, the first EMPTY cell met either in the ring or among its neighbours.
        out_pointEnd = null;

        // An out-of-range start returns false before mapGrid is touched.
        if (a_point.x >= CountWidth || a_point.x < 0 || a_point.y >= CountHeight || a_point.y < 0)
        {
            return false;
        }

        List<PathPoint> nextItem = new List<PathPoint>();
        nextItem.Add(a_point);
        List<PathPoint> nextItemsCopy = new List<PathPoint>();

        for (int j = 0; j < CountWidth * CountHeight; j++)
        {
            // The ring being expanded is copied out so that nextItem can collect the next ring
            // during the scan.
            nextItemsCopy.Clear();
            foreach (var item in nextItem)
            {
                nextItemsCopy.Add(item);
            }
            nextItem.Clear();
            for (int s = 0; s < nextItemsCopy.Count; s++)
            {
                if (fRetEnd == false)
                {
                    //Проверка на достижимости endPoint
                    if (a_endPoint.x == nextItemsCopy[s].x && a_endPoint.y == nextItemsCopy[s].y)
                    {
                        // Returning here leaves mapGrid holding every step count up to the end's
                        // ring, which Pathfinding then walks back along.
                        return true;
                    }
                }
                else if (mapGrid[nextItemsCopy[s].x, nextItemsCopy[s].y] == cell.EMPTY)
                {
                    out_pointEnd = new PathPoint(nextItemsCopy[s].x, nextItemsCopy[s].y);
                    return true;
                }

                //Проверка на достижимости ячеек
                List<PathPoint> nextArrayPoint = new List<PathPoint>();
                // Orthogonal neighbours are tried before diagonal ones. In the fRetEnd search this
                // decides which of several equally near free cells around one ring cell is
                // returned.
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x, nextItemsCopy[s].y + 1));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x, nextItemsCopy[s].y - 1));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x - 1, nextItemsCopy[s].y));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x + 1, nextItemsCopy[s].y));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x - 1, nextItemsCopy[s].y + 1));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x + 1, nextItemsCopy[s].y + 1));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x - 1, nextItemsCopy[s].y - 1));
                nextArrayPoint.Add(new PathPoint(nextItemsCopy[s].x + 1, nextItemsCopy[s].y - 1));

                for (int i = 0; i < nextArrayPoint.Count; i++)
                {
                    PathPoint itemPoint = nextArrayPoint[i];
                    if (itemPoint.x >= CountWidth || itemPoint.x < 0 || itemPoint.y >= CountHeight || itemPoint.y < 0)
                    {
                        continue;
                    }
                    // Only EMPTY cells are labelled, so START, FULL and already labelled cells are
                    // not revisited, and each cell enters a ring at most once.
                    if (mapGrid[itemPoint.x, itemPoint.y] == cell.EMPTY)
                    {
                        if (fRetEnd == false)
                        {
                            // Example: from START (1) at (0,0), cells (0,1), (1,0) and (1,1) get 2
                            // in the first pass, and their free neighbours get 3 in the next.
                            mapGrid[itemPoint.x, itemPoint.y] = mapGrid[nextItemsCopy[s].x, nextItemsCopy[s].y] + 1;
                            nextItem.Add(itemPoint);
                        }
                        else
                        {
                            out_pointEnd = new PathPoint(itemPoint.x, itemPoint.y);
                            return true;
                        }
                    }
                    // если ячейка занята то разница равна 1
                    if (fRetEnd && mapGrid[itemPoint.x, itemPoint.y] == cell.FULL)
                    {
                        // In the fRetEnd search blocked cells are given a step count. That takes
                        // them out of FULL, so each is expanded once and not re-entered.
                        // Pathfinding rebuilds the grid afterwards to clear these values.
                        mapGrid[itemPoint.x, itemPoint.y] = mapGrid[nextItemsCopy[s].x, nextItemsCopy[s].y] + 1;
                        nextItem.Add(itemPoint);
                    }
                }
            }
        }
        return false;
    }

    //Метод переводящий координаты из сетки в локальные
    public Vector2 ConvertGridToWorld(float x, float y)
    {
        // Returns the lower-left world corner of cell (x, y); fractional values reach inside a
        // cell. With bottomLeft (-5,-3) and a cell size of 1 by 0.6, (2.5, 1.5) gives (-2.5,
        // -2.1), the centre of cell (2,1).
        return new Vector2(bottomLeft.x + x * sizeItemW, bottomLeft.y + y * sizeItemH);
    }
    public Vector2 ConvertGridToWorld(PathPoint point)
    {
        // Same conversion for integer cell coordinates, so the result is the cell's lower-left
        // corner, not its centre.
        return new Vector2(bottomLeft.x + point.x * sizeItemW, bottomLeft.y + point.y * sizeItemH);
    }
    
    //Метод переводит локальные координаты в сетку
    public PathPoint ConvertWorldPointsToGrid(Vector2 a_worldPoint)
    {
        // Inverse of ConvertGridToWorld: the offset from bottomLeft is divided by the cell size
        // and truncated. With bottomLeft.x -5 and width 1, x -3.4 gives 1.6, which is column 1.
        int x = (int)((a_worldPoint.x - bottomLeft.x) / sizeItemW);
        int y = (int)((a_worldPoint.y - bottomLeft.y) / sizeItemH);

        // Clamping maps any point outside the background, on either side, into the nearest edge
        // column or row, so the result is always a valid index.
        x = Mathf.Clamp(x, 0, CountWidth - 1);
        y = Mathf.Clamp(y, 0, CountHeight - 1);

        return new PathPoint(x, y);
    }

    /// <summary>
    /// Moves a blocked cell onto the nearest non-blocked one. It rebuilds mapGrid, clamps point
    /// into range, and returns false, leaving the clamped point, when that cell is not FULL.
    /// Otherwise it scans rows bottom to top and columns left to right for the non-FULL cell with
    /// the smallest squared grid distance, keeps the first one on ties, writes it into point and
    /// returns true. Example: point (3,3) is blocked and (4,3) and (3,4) are free, both at distance
    /// 1; row 3 is scanned first, so (4,3) wins. With no free cell, point stays put and true is
    /// still returned.
    /// </summary>
    public bool ValidatePosition(ref PathPoint point)
    {
        DefinitionCollidersArray();
        point.x = Mathf.Clamp(point.x, 0, CountWidth - 1);
        point.y = Mathf.Clamp(point.y, 0, CountHeight - 1);
        if (mapGrid[point.x, point.y] != cell.FULL)
        {
            return false;
        }
        float minDist = 1e10f;

        int namberX = point.x;
        int namberY = point.y;
        for (int iH = 0; iH < CountHeight; iH++)
        {
            for (int iW = 0; iW < CountWidth; iW++)
            {
                if (mapGrid[iW, iH] != cell.FULL)
                {
                    Vector2 ptGrid = new Vector2(iW - point.x, iH - point.y);
                    float fDist = ptGrid.SqrMagnitude();
                    if (fDist < minDist)
                    {
                        minDist = fDist;
                        namberX = iW;
                        namberY = iH;
                    }
                }
            }
        }

        point.x = namberX;
        point.y = namberY;

        return true;
    }

    /// <summary>
    /// Appends (x, y) unless it equals the last point, so the walk back and the final start append
    /// never produce consecutive duplicates.
    /// </summary>
    private void AddPoint(int x, int y, ref List<PathPoint> retPath)
    {
        if (retPath.Count <= 0 || retPath[retPath.Count - 1].x != x || retPath[retPath.Count - 1].y != y)
        {
            retPath.Add(new PathPoint(x, y));
        }
    }
    //Основной метод, ищет путь
    public List<PathPoint> Pathfinding(PathPoint startPoint, PathPoint endPoint)
    {
        // Returns the grid route from startPoint to endPoint, start first, after two OptimizePath
        // passes. Both points must already be in grid range, since they index mapGrid directly. If
        // the end cell is blocked, the nearest free cell found by spreading outward from it
        // becomes the end. During the walk back, the endPoint object passed in has its x and y
        // overwritten step by step and ends at the start's coordinates, unless a substitute end
        // replaced it.
        List<PathPoint> retPath = new List<PathPoint>();

        //таких вариант дож быть не должно, по такой логике тупо должны бы были сразу стоять
        if (startPoint.x == endPoint.x && startPoint.y == endPoint.y)
        {
            // Equal points give two identical control points without touching mapGrid.
            retPath.Add(new PathPoint(startPoint.x, startPoint.y));
            retPath[retPath.Count - 1].isControlPoint = true;
            retPath.Add(new PathPoint(endPoint.x, endPoint.y));
            retPath[retPath.Count - 1].isControlPoint = true;
            return retPath;
        }

        //обнуляем все значения
        DefinitionCollidersArray();
        
        //стартовой точке устанавливаем специальное значение
        mapGrid[startPoint.x, startPoint.y] = cell.START;
        
        // Set only by the blocked-end search below. That search starts from the end cell marked
        // START (1), so its blocked neighbours get 2 and up; if the end were left at FULL (-1)
        // they would get 0, which reads as EMPTY.
        PathPoint changePoint = null;
        
        //проверяем если endPoint на объекте
        if (mapGrid[endPoint.x, endPoint.y] == cell.FULL)
        {
            //Если на объекте то временно его "убираем"
            mapGrid[endPoint.x, endPoint.y] = cell.START;
            //и добиваемся результата
            if (FindPoint(endPoint, startPoint, out changePoint, true))
            {
                // The outward search relabelled blocked cells, so the grid is rebuilt and the
                // START mark restored before the forward search.
                DefinitionCollidersArray();
                mapGrid[startPoint.x, startPoint.y] = cell.START;
                endPoint = changePoint;
            }
        }

        if (FindPoint(startPoint, endPoint, out changePoint, false))
        {
            // Walks back from the end. Each step moves to the first neighbour, in the same order
            // FindPoint uses, whose value is one less, until the START cell is reached. Example:
            // an end labelled 4 steps to a 3, then to a 2, then to the START cell (1).
            AddPoint(endPoint.x, endPoint.y, ref retPath);
            while (mapGrid[endPoint.x, endPoint.y] != cell.START)
            {
                List<PathPoint> nextMoves = new List<PathPoint>();
                nextMoves.Add(new PathPoint(endPoint.x, endPoint.y + 1));
                nextMoves.Add(new PathPoint(endPoint.x, endPoint.y - 1));
                nextMoves.Add(new PathPoint(endPoint.x - 1, endPoint.y));
                nextMoves.Add(new PathPoint(endPoint.x + 1, endPoint.y));
                nextMoves.Add(new PathPoint(endPoint.x - 1, endPoint.y + 1));
                nextMoves.Add(new PathPoint(endPoint.x + 1, endPoint.y + 1));
                nextMoves.Add(new PathPoint(endPoint.x - 1, endPoint.y - 1));
                nextMoves.Add(new PathPoint(endPoint.x + 1, endPoint.y - 1));

                for (int i = 0; i < nextMoves.Count; i++)
                {
                    PathPoint itemPoint = nextMoves[i];
                    if (itemPoint.x >= CountWidth || itemPoint.x < 0 || itemPoint.y >= CountHeight || itemPoint.y < 0)
                    {
                        continue;
                    }
                    if (mapGrid[itemPoint.x, itemPoint.y] == mapGrid[endPoint.x, endPoint.y] - 1)
                    {
                        endPoint.x = itemPoint.x;
                        endPoint.y = itemPoint.y;
                        AddPoint(endPoint.x, endPoint.y, ref retPath);
                        break;
                    }
                }
            }
        }
        // After a successful walk, endPoint sits on the start cell. The start is then appended,
        // and AddPoint drops it as a duplicate, and the list is reversed to run start to end. When
        // no route was found and the end cell is not blocked, the list holds just the start.
        if (mapGrid[endPoint.x, endPoint.y] != cell.FULL)
        {
            AddPoint(startPoint.x, startPoint.y, ref retPath);
            retPath.Reverse();
        }
        // Each OptimizePath pass returns the points in reverse order, so two passes restore
        // start-to-end order. The second pass also works on the cells the first one filled in.
        OptimizePath(ref retPath);
        OptimizePath(ref retPath);
        return retPath;
    }

    //Получаем траекторию без изломов.
    //То есть если траектория идет вверх, то этот точки удаляются и ставится одна в начале и в конце
   
    public void OptimizePath(ref List<PathPoint> path)
    {
        // Rebuilding the grid clears the step counts Pathfinding wrote; CheckPointToPoint would
        // otherwise see those cells as non-EMPTY and refuse every line.
        DefinitionCollidersArray();
        List<PathPoint> lineCheckedPath = new List<PathPoint>();
        List<PathPoint> returnPath = new List<PathPoint>();

        // Works from the last point backwards. Each kept point becomes a control point, and the
        // earliest earlier point that a clear straight grid line reaches becomes the next kept
        // point; the cells strictly between the two are added as non-control points, so the output
        // is end-first. Example: with five points and current 4, if the line from point 0 to point
        // 4 is clear, its interior is added and current jumps to 0, giving [p4, interior..., p0].
        // An empty path stays empty.
        int currentPathIndex = path.Count - 1;
        while (currentPathIndex >= 0)
        {
            returnPath.Add(path[currentPathIndex]);
            // Kept points are the input objects themselves, so their isControlPoint flag changes
            // on objects the caller also holds.
            returnPath[returnPath.Count - 1].isControlPoint = true;
            if (currentPathIndex <= 0)
            {
                //последняя точка
                break;
            }

            int i;
            // i stops below currentPathIndex - 1. When no line is clear the loop ends at
            // currentPathIndex - 1, so the previous point is kept next.
            for (i = 0; i + 1 < currentPathIndex; i++)
            {
                if (DrawLine(ref path, i, currentPathIndex, ref lineCheckedPath))
                {
                    //начал от 1 заканчивает раньше
                    for (int j = lineCheckedPath.Count - 2; j > 0; j--)
                    {
                        // lineCheckedPath runs from path[i] to path[current]. Walking it from
                        // Count-2 down to 1 skips both ends and adds the cells in the end-first
                        // order of returnPath.
                        returnPath.Add(lineCheckedPath[j]);
                        returnPath[returnPath.Count - 1].isControlPoint = false;
                    }
                    break;
                }
            }
            currentPathIndex = i;
        }
        path = returnPath;
    }

    //проверка ячейки сетки
    private bool CheckPointToPoint(int currX, int currY, int x, int y)
    {
        //если найнтревал занят то false
        if (mapGrid[x, y] != cell.EMPTY)
        {
            // The target cell of each step must be EMPTY; this also applies to the first cell of a
            // line, which is tested against itself.
            return false;
        }
        //если лежит на одной горизонтальной или вертикальной линии то истина
        if (x == currX || y == currY)
        {
            // Straight moves need nothing more. A diagonal move, handled by the cases below,
            // passes when at least one of the two cells beside both ends is EMPTY; those indexes
            // stay in range because they match the in-range target's coordinates.
            return true;
        }
        //если найнтренвал однай из диагоналей то , смотрим, если соседние занята то тоже false
        if (x + 1 == currX && y + 1 == currY)
        {
            // Example: from (3,3) down-left to (2,2), the shared neighbours are (2,3) and (3,2),
            // and the step is refused only when both are blocked.
            return (mapGrid[currX - 1, currY] == cell.EMPTY || mapGrid[currX, currY - 1] == cell.EMPTY);
        }
        else if (x - 1 == currX && y + 1 == currY)
        {
            return (mapGrid[currX + 1, currY] == cell.EMPTY || mapGrid[currX, currY - 1] == cell.EMPTY);
        }
        else if (x + 1 == currX && y - 1 == currY)
        {
            return (mapGrid[currX - 1, currY] == cell.EMPTY || mapGrid[currX, currY + 1] == cell.EMPTY);
        }
        else if (x - 1 == currX && y - 1 == currY)
        {
            return (mapGrid[currX + 1, currY] == cell.EMPTY || mapGrid[currX, currY + 1] == cell.EMPTY);
        }

        // Targets not adjacent to the previous cell pass once they are EMPTY.
        return true;
    }

    //метод отрисовки линии
    private bool DrawLine(ref List<PathPoint> points, int fromPoint, int toPoint, ref List<PathPoint> linePoints)
    {
        // Rasterizes the segment between points[fromPoint] and points[toPoint]. It steps one cell
        // at a time along the longer axis, truncates the other coordinate, and checks each step
        // with CheckPointToPoint. Returns false for equal ends or a refused step. On success
        // linePoints holds every cell, both ends included, ordered from fromPoint to toPoint.
        if (linePoints != null)
        {
            linePoints.Clear();
        }

        int x_1 = points[fromPoint].x;
        int y_1 = points[fromPoint].y;

        int x_2 = points[toPoint].x;
        int y_2 = points[toPoint].y;

        int prevPrevX = 0;
        int prevPrevY = 0;

        if (x_1 == x_2 && y_1 == y_2)
        {
            return false;
        }

        bool revert = false;
        // Example: from (0,0) to (4,2) the loop steps x and takes y = trunc(2*i/4), giving cells
        // (0,0), (1,0), (2,1), (3,1), (4,2).
        if (Mathf.Abs(x_1 - x_2) >= Mathf.Abs(y_1 - y_2))
        {
            if (x_1 > x_2)
            {
                // The ends are swapped so the loop always counts upward; revert then restores the
                // caller's direction in linePoints.
                Utils.Swap<int>(ref x_1, ref x_2);
                Utils.Swap<int>(ref y_1, ref y_2);
                revert = true;
            }

            prevPrevX = x_1;
            prevPrevY = y_1;

            int dx = x_2 - x_1;
            int dy = y_2 - y_1;

            for (int i = x_1; i <= x_2; i++)
            {
                int y = (int)(y_1 + (float)(dy * (i - x_1)) / dx);
                if (!CheckPointToPoint(prevPrevX, prevPrevY, i, y))
                {
                    // A refused step leaves linePoints partly filled; the next call clears it.
                    return false;
                }
                prevPrevX = i;
                prevPrevY = y;
                if (linePoints != null)
                {
                    linePoints.Add(new PathPoint(i, y));
                }
            }
        }
        else
        {
            // The steep case mirrors the one above with x and y swapped. From (0,0) to (1,3) it
            // gives (0,0), (0,1), (0,2), (1,3).
            if (y_1 > y_2)
            {
                Utils.Swap<int>(ref x_1, ref x_2);
                Utils.Swap<int>(ref y_1, ref y_2);
                revert = true;
            }
            prevPrevX = x_1;
            prevPrevY = y_1;

            int dx = x_2 - x_1;
            int dy = y_2 - y_1;

            for (int i = y_1; i <= y_2; i++)
            {
                int x = (int)(x_1 + (float)(dx * (i - y_1)) / dy);
                if (!CheckPointToPoint(prevPrevX, prevPrevY, x, i))
                {
                    return false;
                }
                prevPrevX = x;
                prevPrevY = i;
                if (linePoints != null)
                {
                    linePoints.Add(new PathPoint(x, i));
                }
            }
        }
        if (revert && linePoints != null)
        {
            linePoints.Reverse();
        }

        return true;
    }
}
